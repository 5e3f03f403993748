/*
 * Wraps the chart-of-accounts repository in calls that return FluentResults values. Reads load one
 * chart with details or hand back the raw queryable. Creation inserts the entity as given, and an
 * update replaces the account id list before persisting it. Deletion loads the chart, empties its
 * id list, then deletes it by id. No method builds a failed Result, so repository errors surface
 * as exceptions.
 */
using FluentResults;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace RenneVel.GeneralLedger.ChartOfAccount;

public class ChartOfAccountManager : DomainService, IChartOfAccountManager
{
    private readonly IRepository<ChartOfAccountEntity, Guid> ChartOfAccountRepository;

    public ChartOfAccountManager(IRepository<ChartOfAccountEntity, Guid> chartOfAccountRepository)
    {
        ChartOfAccountRepository = chartOfAccountRepository;
    }

    public async Task<Result<ChartOfAccountEntity>> GetAsync(Guid id)
    {
        return Result.Ok(await ChartOfAccountRepository.GetAsync(id, true));
    }

    public async Task<Result<IQueryable<ChartOfAccountEntity>>> CreateFilteredQuery()
    {
        var filteredQuery =await ChartOfAccountRepository.GetQueryableAsync();
        return Result.Ok(filteredQuery);
    }

    public async Task<Result<ChartOfAccountEntity>> CreateAsync(ChartOfAccountEntity entity)
    {
        await ChartOfAccountRepository.InsertAsync(entity);
        return Result.Ok(entity);
    }
    
    public async Task<Result<ChartOfAccountEntity>> UpdateAsync(ChartOfAccountEntity entity,List<Guid> accountIds)
    {
        // The incoming list fully replaces the stored ids, so callers must pass the complete set
        // and not only the additions.
        entity.AddAccounts(accountIds);
        var updatedEntity = await ChartOfAccountRepository.UpdateAsync(entity);
        return Result.Ok(updatedEntity);
    }

    public async Task DeleteAsync(Guid id)
    {
        // The chart is loaded with details so the id list is populated before it is cleared.
        var entity = await ChartOfAccountRepository.GetAsync(id,true);
        entity.ClearAccounts();
        await ChartOfAccountRepository.DeleteAsync(id);
    }  
    
}
