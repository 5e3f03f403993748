/*
 * Defines an expense category: a name plus an optional chart sub-account that expenses in the
 * category debit. Update is partial, and a null argument keeps the current value.
 */
using RenneVel.GeneralLedger.Args.Expense;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Expense;

public class ExpenseCategoryEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
{
    public Guid? TenantId { get; internal set; }
    public string Name { get; internal set; } = null!;
    /// <summary>Chart sub-account expenses in this category debit (e.g. Electricity → EXP.OPR.ELEC).</summary>
    public Guid? ExpenseSubAccountId { get; internal set; }

    private ExpenseCategoryEntity() { }

    private ExpenseCategoryEntity(CreateExpenseCategoryArgs args) : base(args.Id)
    {
        Name = args.Name;
        ExpenseSubAccountId = args.ExpenseSubAccountId;
    }

    public static ExpenseCategoryEntity Create(CreateExpenseCategoryArgs args) => new ExpenseCategoryEntity(args);

    public void Update(UpdateExpenseCategoryArgs args)
    {
        Name = args.Name ?? Name;
        // Because of ?? the sub-account can be replaced but never cleared back to null here.
        ExpenseSubAccountId = args.ExpenseSubAccountId ?? ExpenseSubAccountId;
    }
}
