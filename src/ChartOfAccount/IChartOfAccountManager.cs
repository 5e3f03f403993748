/*
 * Declares the domain contract for charts of accounts: fetch, query, create and delete, plus an
 * update that takes the chart together with a list of account ids.
 */
using FluentResults;
using Volo.Abp.Domain.Services;

namespace RenneVel.GeneralLedger.ChartOfAccount;

public interface IChartOfAccountManager : IDomainService
{
    Task<Result<ChartOfAccountEntity>> GetAsync(Guid id);
    Task<Result<IQueryable<ChartOfAccountEntity>>> CreateFilteredQuery();
    Task<Result<ChartOfAccountEntity>> CreateAsync(ChartOfAccountEntity entity);
    Task<Result<ChartOfAccountEntity>> UpdateAsync(ChartOfAccountEntity entity, List<Guid> accountIds);
    Task DeleteAsync(Guid id);
}
