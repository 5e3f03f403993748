/*
 * Describes a tenant's means of paying out: its type, display name, handle and settlement account.
 * It also carries flags for retirement and for whether a payment through it needs a proof
 * reference. Create copies the type, name, handle, settlement account and proof flag from args and
 * leaves the instrument active. Update patches only the fields the caller supplies.
 */
using RenneVel.GeneralLedger.Args.PaymentInstrument;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.PaymentInstrument;

public class PaymentInstrumentEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; internal set; }

    public PaymentInstrumentTypeEnum InstrumentType { get; internal set; }

    public string DisplayName { get; internal set; }

    public string Handle { get; internal set; }

    public Guid SettlementAccountId { get; internal set; }

    /// <summary>
    /// Retire rather than delete.
    /// </summary>
    public bool IsActive { get; internal set; } = true;

    /// <summary>
    /// Whether a payment through this instrument needs a proof reference
    /// (such as a cheque/wire/approval number).
    /// </summary>
    public bool RequireProof { get; internal set; } = true;
    private PaymentInstrumentEntity(Guid id)
        : base(id)
    {
    }

    private PaymentInstrumentEntity(CreatePaymentInstrumentArgs args)
        : base(args.Id)
    {
        InstrumentType = args.InstrumentType;
        DisplayName = args.DisplayName;
        Handle = args.Handle;
        SettlementAccountId = args.SettlementAccountId;
        // RequireProof is always taken from args here, so its true initializer only matters when
        // the id-only constructor is used.
        RequireProof = args.RequireProof;
    }

    public static PaymentInstrumentEntity Create(CreatePaymentInstrumentArgs args)
    {
        return new PaymentInstrumentEntity(args);
    }

    /// <summary>
    /// No method here changes InstrumentType. A null string or a missing value leaves its field
    /// untouched, so a name or handle cannot be cleared this way.
    /// </summary>
    public void Update(UpdatePaymentInstrumentArgs args)
    {
        if (args.DisplayName != null)
            DisplayName = args.DisplayName;

        if (args.Handle != null)
            Handle = args.Handle;

        if (args.SettlementAccountId.HasValue)
            SettlementAccountId = args.SettlementAccountId.Value;

        if (args.RequireProof.HasValue)
            RequireProof = args.RequireProof.Value;

        if (args.IsActive.HasValue)
            IsActive = args.IsActive.Value;
    }
}
