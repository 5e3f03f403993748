/*
 * Declares the domain contract for account types, which are keyed by int: lookups, optional
 * name-filtered queries, creation and deletion, each returned through a Result except deletion.
 */
using FluentResults;
using Volo.Abp.Domain.Services;

namespace RenneVel.GeneralLedger.AccountType;

public interface IAccountTypeManager : IDomainService
{
    Task<Result<AccountTypeEnumEntity>> GetAsync(int id);
    Task<Result<IQueryable<AccountTypeEnumEntity>>> CreateFilteredQuery(string? name = null);
    Task<Result<IQueryable<AccountTypeEnumEntity>>> GetQueryableAsync();
    Task<Result<AccountTypeEnumEntity>> CreateAsync(AccountTypeEnumEntity entity);
    Task DeleteAsync(int id);
}
