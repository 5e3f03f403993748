/*
 * Models one expense: its amount, date and category; how it was settled; supplier or payee
 * details; branch; linked journal; voucher number; and cheque details. Create copies every
 * argument, with the amount rounded to five decimals. Update replaces the editable fields
 * wholesale. The voucher number and cheque fields are left to their own methods.
 */
using RenneVel.GeneralLedger.Args.Expense;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Expense;

public class ExpenseEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
{
    public Guid? TenantId { get; internal set; }
    // Money + date + category — what the expense is.
    public decimal Amount { get; internal set; }
    public DateTime ExpenseDate { get; internal set; }
    public Guid CategoryId { get; internal set; }
    // How it was settled.
    public ExpenseSettlementTypeEnum SettlementType { get; internal set; }
    public Guid? CashBankAccountId { get; internal set; }
    // Supplier / payable / petty-cash description.
    public Guid? SupplierId { get; internal set; }
    /// <summary>Supplier name snapshot.</summary>
    public string? SupplierName { get; internal set; }
    public Guid? PayableId { get; internal set; }
    public DateTime? DueDate { get; internal set; }
    public string? Payee { get; internal set; }
    public string? Memo { get; internal set; }
    // Branch scope.
    public Guid? BranchId { get; internal set; }
    // The expense journal linked to this expense.
    public Guid JournalId { get; internal set; }
    // PV
    public string? VoucherNo { get; internal set; }
    // Cheque (cheque settlement): number, date, bank name (null for other types)
    public string? ChequeNumber { get; internal set; }
    public DateTime? ChequeDate { get; internal set; }
    public string? ChequeBankName { get; internal set; }

    /// <summary>
    /// Parameterless constructor left for EF Core materialisation.
    /// </summary>
    private ExpenseEntity() { }

    private ExpenseEntity(CreateExpenseArgs args) : base(args.Id)
    {
        // Banker's rounding to five decimals, matching the journal amounts.
        Amount = Math.Round(args.Amount, 5);
        ExpenseDate = args.ExpenseDate;
        CategoryId = args.CategoryId;
        SettlementType = args.SettlementType;
        CashBankAccountId = args.CashBankAccountId;
        SupplierId = args.SupplierId;
        SupplierName = args.SupplierName;
        PayableId = args.PayableId;
        DueDate = args.DueDate;
        Payee = args.Payee;
        Memo = args.Memo;
        BranchId = args.BranchId;
        JournalId = args.JournalId;
        VoucherNo = args.VoucherNo;
        ChequeNumber = args.ChequeNumber;
        ChequeDate = args.ChequeDate;
        ChequeBankName = args.ChequeBankName;
    }

    /// <summary>
    /// Assigns the voucher number; a number that is already set is kept.
    /// </summary>
    public void AssignVoucherNo(string voucherNo)
    {
        // The first assignment wins; later calls with a different number are silently ignored.
        if (this.VoucherNo is null) this.VoucherNo = voucherNo;
    }

    /// <summary>Sets the cheque number, date and bank name.</summary>
    public void SetCheque(string? number, DateTime? date, string? bankName)
    {
        // All three cheque fields are overwritten together, so passing nulls clears them.
        ChequeNumber = number;
        ChequeDate = date;
        ChequeBankName = bankName;
    }

    public static ExpenseEntity Create(CreateExpenseArgs args) => new ExpenseEntity(args);

    /// <summary>
    /// Replaces the editable fields on a not-yet-posted expense. No accounting-period guard here —
    /// unposted means not attached to the ledger yet, so period doesn't bind.
    /// </summary>
    public void Update(UpdateExpenseArgs args)
    {
        // Every listed field is replaced, with nulls included, unlike the ?? partial updates
        // elsewhere. VoucherNo and the cheque fields are not touched, and JournalId is replaced by
        // the argument's value.
        Amount = Math.Round(args.Amount, 5);
        ExpenseDate = args.ExpenseDate;
        CategoryId = args.CategoryId;
        SettlementType = args.SettlementType;
        CashBankAccountId = args.CashBankAccountId;
        SupplierId = args.SupplierId;
        SupplierName = args.SupplierName;
        PayableId = args.PayableId;
        DueDate = args.DueDate;
        Payee = args.Payee;
        Memo = args.Memo;
        BranchId = args.BranchId;
        JournalId = args.JournalId;
    }
}
