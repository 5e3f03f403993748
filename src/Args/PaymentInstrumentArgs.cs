/*
 * Create and update input for payment instruments; the update fields are nullable, and IsActive is
 * set only through the update shape.
 */
namespace RenneVel.GeneralLedger.Args.PaymentInstrument;

public class CreatePaymentInstrumentArgs
{
    public Guid Id { get; set; }
    public PaymentInstrumentTypeEnum InstrumentType { get; set; }
    public string DisplayName { get; set; } = null!;
    public string Handle { get; set; } = null!;
    public Guid SettlementAccountId { get; set; }
    /// <summary>
    /// Proof is required unless the caller opts out.
    /// </summary>
    public bool RequireProof { get; set; } = true;
}

public class UpdatePaymentInstrumentArgs
{
    public string? DisplayName { get; set; }
    public string? Handle { get; set; }
    public Guid? SettlementAccountId { get; set; }
    public bool? RequireProof { get; set; }
    public bool? IsActive { get; set; }
}
