/*
 * Input shapes for expense categories and expenses; the create shape extends the update shape, so
 * the voucher and cheque fields exist only at creation, while the amount, date, settlement and
 * party fields serve both.
 */
namespace RenneVel.GeneralLedger.Args.Expense;

public class CreateExpenseCategoryArgs
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    /// <summary>
    /// Optional, so a category may have no expense sub-account.
    /// </summary>
    public Guid? ExpenseSubAccountId { get; set; }
}

public class UpdateExpenseCategoryArgs
{
    public string? Name { get; set; }
    public Guid? ExpenseSubAccountId { get; set; }
}

public class UpdateExpenseArgs
{
    public decimal Amount { get; set; }
    public DateTime ExpenseDate { get; set; }
    public Guid CategoryId { get; set; }
    /// <summary>
    /// Cash, the enum's first value, when not set.
    /// </summary>
    public ExpenseSettlementTypeEnum SettlementType { get; set; }
    public Guid? CashBankAccountId { get; set; }
    public Guid? SupplierId { get; set; }
    public string? SupplierName { get; set; }
    public Guid? PayableId { get; set; }
    public DateTime? DueDate { get; set; }
    public string? Payee { get; set; }
    public string? Memo { get; set; }
    public Guid? BranchId { get; set; }
    public Guid JournalId { get; set; }
}

public class CreateExpenseArgs : UpdateExpenseArgs
{
    public Guid Id { get; set; }
    public string? VoucherNo { get; set; }
    public string? ChequeNumber { get; set; }
    public DateTime? ChequeDate { get; set; }
    public string? ChequeBankName { get; set; }
}
