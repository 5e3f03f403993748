/*
 * Create and update input for receipt accounts; only the update shape has IsActive, and all of its
 * fields are nullable.
 */
namespace RenneVel.GeneralLedger.Args.ReceiptAccount;

public class CreateReceiptAccountArgs
{
    public Guid Id { get; set; }
    public string DisplayName { get; set; } = null!;
    public Guid AccountId { get; set; }
}

public class UpdateReceiptAccountArgs
{
    public string? DisplayName { get; set; }
    public Guid? AccountId { get; set; }
    public bool? IsActive { get; set; }
}
