/*
 * Keeps a tenant's chart of accounts as a flat list of account ids, with no check that the ids
 * exist or are unique. Create adopts the caller's list as the backing list, so later changes made
 * through the entity act on that same list object.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.ChartOfAccount;

public class ChartOfAccountEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
{
    public Guid? TenantId { get; internal set; }

    public List<Guid> AccountIds { get; internal set; } = new();

    private ChartOfAccountEntity()
    { }

    private ChartOfAccountEntity(Guid id, List<Guid> accountIds) 
        :base(id)
    {
        AccountIds = accountIds; 
    }

    public static ChartOfAccountEntity Create(Guid id, List<Guid> accountIds)
    {
        return new(id, accountIds);
    }

    public void AddAccount(Guid accountId)
    {
        AccountIds.Add(accountId);
    }

    /// <summary>
    /// Despite its name, this replaces the whole list: existing ids are cleared first, and an empty
    /// argument leaves the chart empty.
    /// </summary>
    public void AddAccounts(List<Guid> accountIds)
    {
        AccountIds.Clear();
        AccountIds.AddRange(accountIds); 
    }

    /// <summary>
    /// List.Remove drops only the first matching id, so a duplicated id stays in the list once.
    /// </summary>
    public void RemveAccount(Guid accountId)
    {
        AccountIds.Remove(accountId);
    }

    public void ClearAccounts()
    {
        AccountIds.Clear();
    }
}
