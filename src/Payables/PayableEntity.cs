/*
 * Tracks an amount owed to a supplier and how much of it has been paid, per tenant. Create rounds
 * the invoice amount to 5 decimals and starts the payable Open with nothing settled.
 * RecordSettlement then adds each payment after checking it against Outstanding, and moves Status
 * to Partial or Settled. Origin, supplier, branch and document fields are copied once at creation
 * and have no update method here.
 */
using RenneVel.GeneralLedger.Args.Payables;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Payables;

/// <summary>
/// An accounts-payable obligation. Settlement is tracked on the
/// document (AmountSettled).
/// </summary>
public class PayableEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
{
    public Guid? TenantId { get; internal set; }

    /// <summary>Original invoice amount, 5-decimal rounded.</summary>
    public decimal Amount { get; internal set; }

    /// <summary>Cumulative settled amount, 5-decimal rounded.</summary>
    public decimal AmountSettled { get; internal set; }

    public PayableStatusEnum Status { get; internal set; }

    /// <summary>The economic date.</summary>
    public DateTime PayableDate { get; internal set; }

    public DateTime? DueDate { get; internal set; }

    public PayableOriginEnum OriginType { get; internal set; }

    /// <summary>The procurement / document id this payable mirrors.</summary>
    public Guid? OriginId { get; internal set; }

    public Guid? CategoryId { get; internal set; }

    public Guid? SupplierId { get; internal set; }

    /// <summary>Denormalized supplier display name.</summary>
    public string SupplierName { get; internal set; }

    public string Memo { get; internal set; }

    public Guid? BranchId { get; internal set; }

    /// <summary>The source document id this payable was created from.</summary>
    public string IncurReferenceId { get; internal set; }
    /// <summary>Human-visible vendor document number.</summary>
    public string DocumentNumber { get; internal set; }

    private PayableEntity()
    {
    }

    private PayableEntity(CreatePayableArgs args)
        : base(args.Id)
    {
        // AmountSettled and Status do not come from args: every payable starts Open at zero
        // settled, and a zero Amount leaves nothing that RecordSettlement will accept.
        Amount = Math.Round(args.Amount, 5);
        AmountSettled = 0;
        Status = PayableStatusEnum.Open;
        PayableDate = args.PayableDate;
        DueDate = args.DueDate;
        OriginType = args.OriginType;
        OriginId = args.OriginId;
        CategoryId = args.CategoryId;
        SupplierId = args.SupplierId;
        SupplierName = args.SupplierName;
        Memo = args.Memo;
        BranchId = args.BranchId;
        IncurReferenceId = args.IncurReferenceId;
        DocumentNumber = args.DocumentNumber;
    }

    public static PayableEntity Create(CreatePayableArgs args)
    {
        return new PayableEntity(args);
    }

    /// <summary>Remaining settleable value; never negative at 5-decimal precision.</summary>
    public decimal Outstanding => Math.Max(0, Math.Round(Amount - AmountSettled, 5));

    /// <summary>Applies a settlement movement. Caller is responsible for what kind it was (advance vs settle).</summary>
    public void RecordSettlement(decimal amount)
    {
        // Rounding comes before the checks, so a tiny amount such as 0.000004 rounds to 0 and is
        // refused as not positive.
        var rounded = Math.Round(amount, 5);
        if (rounded <= 0)
            throw new BusinessException("GeneralLedger:PayableSettlementMustBePositive");

        // Example: with Amount 100 and AmountSettled 60, Outstanding is 40; settling 50 throws,
        // while settling 40 succeeds.
        if (rounded > Outstanding)
            throw new BusinessException("GeneralLedger:PayableSettlementExceedsOutstanding");

        AmountSettled = Math.Round(AmountSettled + rounded, 5);
        // Status is recomputed from the new Outstanding: paying the last 40 of 100 leaves 0 and
        // Settled, while paying 30 leaves 10 and Partial.
        Status = Outstanding <= 0 ? PayableStatusEnum.Settled : PayableStatusEnum.Partial;
    }
}
