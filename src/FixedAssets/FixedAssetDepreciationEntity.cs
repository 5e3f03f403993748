/*
 * Records one posted monthly depreciation charge for a fixed asset. It holds the period as year,
 * month and date, the amount, the journal that carried it, and when it was posted. It is built
 * once through Create and exposes no methods to change it afterwards.
 */
using RenneVel.GeneralLedger.Args.FixedAssets;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.FixedAssets;

public class FixedAssetDepreciationEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; internal set; }
    public Guid FixedAssetId { get; internal set; }
    public int Year { get; internal set; }
    public int Month { get; internal set; }
    public DateTime PeriodDate { get; internal set; }
    public decimal Amount { get; internal set; }
    public Guid JournalId { get; internal set; }
    public DateTime PostedDate { get; internal set; }

    private FixedAssetDepreciationEntity() { }

    private FixedAssetDepreciationEntity(CreateFixedAssetDepreciationArgs args) : base(args.Id)
    {
        FixedAssetId = args.FixedAssetId;
        Year = args.Year;
        Month = args.Month;
        PeriodDate = args.PeriodDate;
        // Amount is rounded to five decimals with banker's rounding; the other fields are copied
        // unchanged.
        Amount = Math.Round(args.Amount, 5);
        JournalId = args.JournalId;
        PostedDate = args.PostedDate;
    }

    public static FixedAssetDepreciationEntity Create(CreateFixedAssetDepreciationArgs args) => new FixedAssetDepreciationEntity(args);
}
