/*
 * Manages account-type rows through the repository and reports outcomes as FluentResults values.
 * CreateFilteredQuery narrows rows by name when a name is given. CreateAsync refuses a name that
 * already exists and returns a localized error with error code 410. The get, queryable and delete
 * methods pass straight through to the repository.
 */
using RenneVel.GeneralLedger.Localization;
using FluentResults;
using Microsoft.Extensions.Localization;
using System;
using System.ComponentModel.DataAnnotations;
using System.Security.AccessControl;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using System.Linq;
using RenneVel.GeneralLedger.Currency;
using System.Linq.Expressions;

namespace RenneVel.GeneralLedger.AccountType;

public class AccountTypeManager : DomainService, IAccountTypeManager
{
    private readonly IRepository<AccountTypeEnumEntity, int> Repository;  
    private IStringLocalizer<GeneralLedgerResource> Localizer;

    public AccountTypeManager(IRepository<AccountTypeEnumEntity, int> repository, IStringLocalizer<GeneralLedgerResource> localizer)
    {
        Repository = repository;
        Localizer = localizer;
    }

    public async Task<Result<AccountTypeEnumEntity>> GetAsync(int id)
    {
        return Result.Ok(await Repository.GetAsync(id, true));
    }


    public async Task<Result<IQueryable<AccountTypeEnumEntity>>> CreateFilteredQuery(
       string? name = null)
    {
        // The match trims and lower-cases both sides and then tests for a substring. For example,
        // the filter " Asset " matches a row named "Fixed Assets", because "asset" is contained in
        // "fixed assets". A null name returns every row.
        var filteredQuery = (await Repository.GetQueryableAsync())
            .WhereIf(name != null, r => r.Name.Trim().ToLower().Contains(name.Trim().ToLower()));
        return Result.Ok(filteredQuery);
    }
      
    
    public async Task<Result<IQueryable<AccountTypeEnumEntity>>> GetQueryableAsync()
    {
        return Result.Ok(await Repository.GetQueryableAsync());
    }

    public async Task<Result<AccountTypeEnumEntity>> CreateAsync(AccountTypeEnumEntity entity)
    {
        // The duplicate test uses plain equality, not the trimmed, lower-cased comparison the
        // filter uses, so names that differ only in spacing or case are not compared the same way
        // here.
        if (await IsAccountTypeNameExists(entity.Name))
            return Result.Fail(Localizer["ErrorCode:GeneralLedger:410", "Account Type" , $"name '{entity.Name}'"]);
     
        await Repository.InsertAsync(entity);
        return Result.Ok(entity);
    }

    public async Task DeleteAsync(int id)
    {
        await Repository.DeleteAsync(id);
    }

    private async Task<bool> IsAccountTypeNameExists(string name)
    {
        return await Repository.AnyAsync(x => x.Name == name);
    }
}
