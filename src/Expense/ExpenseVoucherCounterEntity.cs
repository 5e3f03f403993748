/*
 * Keeps the last voucher number issued for one tenant, branch, fiscal year and series in
 * LastValue; the setters are internal, so only code in the same assembly can change a row.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Expense;

/// <summary>
/// Per-tenant, per-branch, per-fiscal-year voucher-number counter, one row per series.
/// </summary>
public class ExpenseVoucherCounterEntity : Entity<Guid>, IMultiTenant
{
    public Guid? TenantId { get; internal set; }
    public Guid BranchId { get; internal set; }
    public int FiscalYear { get; internal set; }
    public ExpenseVoucherSeriesEnum Series { get; internal set; }
    public long LastValue { get; internal set; }

    /// <summary>
    /// A private parameterless constructor is the form Entity Framework Core can use to materialize
    /// rows.
    /// </summary>
    private ExpenseVoucherCounterEntity()
    {
    }

    /// <summary>The counter of one tenant, branch, fiscal year and series, before its first value.</summary>
    internal ExpenseVoucherCounterEntity(Guid id, Guid? tenantId, Guid branchId, int fiscalYear, ExpenseVoucherSeriesEnum series)
        : base(id)
    {
        TenantId = tenantId;
        BranchId = branchId;
        FiscalYear = fiscalYear;
        Series = series;
    }
}
