/*
 * Input for creating a payable; OriginType defaults to Manual, its first value, and the four
 * strings stay null until set despite their non-null type.
 */
namespace RenneVel.GeneralLedger.Args.Payables;

public class CreatePayableArgs
{
    public Guid Id { get; set; }
    public decimal Amount { get; set; }
    public DateTime PayableDate { get; set; }
    public DateTime? DueDate { get; set; }
    public PayableOriginEnum OriginType { get; set; }
    public Guid? OriginId { get; set; }
    public Guid? CategoryId { get; set; }
    public Guid? SupplierId { get; set; }
    public string SupplierName { get; set; } = null!;
    public string Memo { get; set; } = null!;
    public Guid? BranchId { get; set; }
    public string IncurReferenceId { get; set; } = null!;
    public string DocumentNumber { get; set; } = null!;
}
