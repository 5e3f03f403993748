/*
 * Models a fixed asset's cost, salvage value, useful life and running accumulated depreciation.
 * Create builds a bought asset that starts at zero depreciation and points to its acquisition
 * journal. CreateTakeOn loads an existing asset with carried-in depreciation and a through-month.
 * NextDepreciationAmount derives a monthly straight-line charge from the same balances that
 * RecordDepreciation updates, so alternating them moves AccumulatedDepreciation toward
 * DepreciableBase until the status becomes FullyDepreciated. FirstDepreciationPeriod gives the
 * first month to charge, and MarkDisposed ends the asset's active life.
 */
using RenneVel.GeneralLedger.Args.FixedAssets;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.FixedAssets;

public class FixedAssetEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
{
    public Guid? TenantId { get; internal set; }
    public string Code { get; internal set; } = null!;
    public string Name { get; internal set; } = null!;
    public string? Description { get; internal set; }
    public Guid CategoryId { get; internal set; }
    /// <summary>Total capitalised cost.</summary>
    public decimal Cost { get; internal set; }
    /// <summary>Residual value that depreciation never drops below.</summary>
    public decimal SalvageValue { get; internal set; }
    public DateTime AcquisitionDate { get; internal set; }
    public int UsefulLifeMonths { get; internal set; }
    public DepreciationMethodEnum DepreciationMethod { get; internal set; }
    public FixedAssetStatusEnum Status { get; internal set; }
    /// <summary>Accumulated depreciation to date.</summary>
    public decimal AccumulatedDepreciation { get; internal set; }
    /// <summary>
    /// The acquisition journal that capitalised a bought asset. Null for a take-on asset.
    /// </summary>
    public Guid? AcquisitionJournalId { get; internal set; }

    /// <summary>
    /// Carried-in accumulated depreciation for a TAKE-ON asset. Set at creation.
    /// Zero for bought assets.
    /// </summary>
    public decimal OpeningAccumulatedDepreciation { get; internal set; }
    /// <summary>
    /// For a TAKE-ON asset: the month through which depreciation had already been taken. Upcoming
    /// depreciation begins the following month. Null for bought assets.
    /// </summary>
    public DateTime? DepreciatedThroughDate { get; internal set; }
    /// <summary>Set when the asset is disposed/sold (status → Disposed). Null otherwise.</summary>
    public DateTime? DisposalDate { get; internal set; }
    /// <summary>The disposal journal. Null otherwise.</summary>
    public Guid? DisposalJournalId { get; internal set; }

    /// <summary>
    /// The chosen ANNUAL % rate. Null when not set. Must be above 0 and at most 100.
    /// </summary>
    public decimal? AnnualRatePercent { get; internal set; }
    /// <summary>
    /// The date depreciation starts from, stored as a UTC date. Null when not set.
    /// </summary>
    public DateTime? DepreciationStartDate { get; internal set; }
    /// <summary>
    /// The branch the asset belongs to. Null for head-office assets.
    /// </summary>
    public Guid? BranchId { get; internal set; }

    /// <summary>
    /// Parameterless constructor left for EF Core materialisation.
    /// </summary>
    private FixedAssetEntity() { }

    private FixedAssetEntity(CreateFixedAssetArgs args) : base(args.Id)
    {
        Code = args.Code;
        Name = args.Name;
        Description = args.Description;
        CategoryId = args.CategoryId;
        Cost = Math.Round(args.Cost, 5);
        SalvageValue = Math.Round(args.SalvageValue, 5);
        AcquisitionDate = args.AcquisitionDate;
        UsefulLifeMonths = args.UsefulLifeMonths;
        DepreciationMethod = args.DepreciationMethod;
        // A bought asset is capitalised by its acquisition journal.
        AcquisitionJournalId = args.AcquisitionJournalId;
        // An out-of-range rate throws here, before the asset exists.
        AnnualRatePercent = ValidatedRate(args.AnnualRatePercent);
        DepreciationStartDate = NormalizeDate(args.DepreciationStartDate);
        BranchId = args.BranchId;
        Status = FixedAssetStatusEnum.Active;
        // A bought asset always starts Active with no accumulated depreciation;
        // OpeningAccumulatedDepreciation stays at its default of zero.
        AccumulatedDepreciation = 0m;
    }

    public static FixedAssetEntity Create(CreateFixedAssetArgs args) => new FixedAssetEntity(args);

    /// <summary>
    /// Builds through the id-only constructor and an object initializer, so this path skips the
    /// args constructor. The method is forced to StraightLineMonthly, and AccumulatedDepreciation
    /// starts equal to the rounded opening amount.
    /// </summary>
    public static FixedAssetEntity CreateTakeOn(CreateTakeOnFixedAssetArgs args)
    {
        var entity = new FixedAssetEntity(args.Id)
        {
            Code = args.Code,
            Name = args.Name,
            Description = args.Description,
            CategoryId = args.CategoryId,
            Cost = Math.Round(args.Cost, 5),
            SalvageValue = Math.Round(args.SalvageValue, 5),
            AcquisitionDate = args.AcquisitionDate,
            UsefulLifeMonths = args.UsefulLifeMonths,
            DepreciationMethod = DepreciationMethodEnum.StraightLineMonthly,
            // No acquisition journal — opening balances never journal through the engine.
            AcquisitionJournalId = null,
            Status = FixedAssetStatusEnum.Active,
            OpeningAccumulatedDepreciation = Math.Round(args.OpeningAccumulatedDepreciation, 5),
            AccumulatedDepreciation = Math.Round(args.OpeningAccumulatedDepreciation, 5),
            DepreciatedThroughDate = FirstDayOfMonthUtc(args.DepreciatedThroughDate),
            AnnualRatePercent = ValidatedRate(args.AnnualRatePercent),
            DepreciationStartDate = NormalizeDate(args.DepreciationStartDate),
            BranchId = args.BranchId,
        };

        // A take-on asset that is already fully depreciated by the opening balances has no pending
        // monthly run — fully depreciated the moment it was loaded.
        if (entity.RemainingDepreciableAmount <= 0m)
        {
            // Example: cost 5000, salvage 500 and opening depreciation 4500 give a base of 4500
            // and nothing remaining, so the asset is created already FullyDepreciated.
            entity.Status = FixedAssetStatusEnum.FullyDepreciated;
        }

        return entity;
    }

    /// <summary>
    /// Bare id constructor used only by CreateTakeOn's object initializer.
    /// </summary>
    private FixedAssetEntity(Guid id) : base(id) { }

    /// <summary>
    /// True for a TAKE-ON asset (carried-in opening accumulated depreciation — no acquisition journal).
    /// </summary>
    public bool IsTakeOn => AcquisitionJournalId == null;

    /// <summary>
    /// The first period to depreciate: one month after the asset's
    /// <see cref="DepreciatedThroughDate"/> horizon (never before the month after acquisition).
    /// </summary>
    public DateTime FirstDepreciationPeriod()
    {
        // Both candidates are first-of-month UTC values. An asset acquired in month 1 and
        // depreciated through month 6 yields month 7, because the later candidate wins.
        var firstUpcoming = FirstDayOfMonthUtc(AcquisitionDate).AddMonths(1);
        if (DepreciatedThroughDate is null) return firstUpcoming;
        var afterHorizon = FirstDayOfMonthUtc(DepreciatedThroughDate.Value).AddMonths(1);
        return afterHorizon > firstUpcoming ? afterHorizon : firstUpcoming;
    }

    /// <summary>
    /// Drops day and time and labels the result UTC without converting it.
    /// </summary>
    private static DateTime FirstDayOfMonthUtc(DateTime value) => new DateTime(value.Year, value.Month, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>Edits descriptive fields only; cost, depreciation and balances are immutable (policy).</summary>
    public void UpdateDescriptive(UpdateFixedAssetDescriptiveArgs args)
    {
        // A null argument leaves its field unchanged, so Description cannot be emptied through
        // this method.
        Name = args.Name ?? Name;
        Description = args.Description ?? Description;
        CategoryId = args.CategoryId ?? CategoryId;
    }

    /// <summary>
    /// Edits the depreciation settings (method, annual rate, start date, branch). Cost, salvage,
    /// useful life and acquisition stay immutable.
    /// </summary>
    public void UpdateDepreciationSettings(UpdateFixedAssetDepreciationSettingsArgs args)
    {
        // Each setting changes only when supplied. Because BranchId is gated by HasValue, an asset
        // cannot be moved back to head office here.
        if (args.DepreciationMethod.HasValue)
            DepreciationMethod = args.DepreciationMethod.Value;
        if (args.AnnualRatePercent.HasValue)
            AnnualRatePercent = ValidatedRate(args.AnnualRatePercent);
        if (args.DepreciationStartDate.HasValue)
            DepreciationStartDate = NormalizeDate(args.DepreciationStartDate);
        if (args.BranchId.HasValue)
            BranchId = args.BranchId;
    }

    private static decimal? ValidatedRate(decimal? rate)
    {
        if (!rate.HasValue) return null;
        // Zero and negatives throw while exactly 100 is accepted. Accepted rates are rounded to
        // four decimals, so 12.34567 is stored as 12.3457.
        if (rate.Value <= 0m || rate.Value > 100m)
            throw new BusinessException("GeneralLedger:FixedAssetAnnualRatePercentOutOfRange");
        return Math.Round(rate.Value, 4);
    }

    /// <summary>
    /// Keeps the calendar date exactly as read and relabels it UTC. SpecifyKind does not shift the
    /// time zone.
    /// </summary>
    private static DateTime? NormalizeDate(DateTime? date) => date.HasValue ? DateTime.SpecifyKind(date.Value.Date, DateTimeKind.Utc) : null;

    /// <summary>Capitalised cost less salvage — the base that depreciation amortises.</summary>
    public decimal DepreciableBase => Math.Max(0m, Math.Round(Cost - SalvageValue, 5));

    /// <summary>Net book value: cost less accumulated depreciation.</summary>
    public decimal NetBookValue => Math.Round(Cost - AccumulatedDepreciation, 5);

    /// <summary>What is still left to depreciate before the asset reaches salvage.</summary>
    public decimal RemainingDepreciableAmount => Math.Max(0m, Math.Round(DepreciableBase - AccumulatedDepreciation, 5));

    /// <summary>
    /// The next monthly straight-line charge: DepreciableBase / UsefulLifeMonths, capped by what
    /// remains so cumulative depreciation never exceeds the base. Zero once fully depreciated.
    /// Money rounds to 2dp away from zero, and to no less than 0.01; the final period takes all
    /// that remains, including the cents that rounding down left over the useful life.
    /// </summary>
    public decimal NextDepreciationAmount()
    {
        // A zero or negative life yields no charge instead of dividing by zero.
        if (UsefulLifeMonths <= 0) return 0m;
        var remaining = RemainingDepreciableAmount;
        if (remaining <= 0m) return 0m;

        // Example: a base of 1000 over 3 months gives 333.33 per month and a residual of 0.01.
        // After two charges 333.34 remains, so the third and final charge is 333.34.
        var monthly = Math.Max(0.01m, Math.Round(DepreciableBase / UsefulLifeMonths, 2, MidpointRounding.AwayFromZero));
        var residual = DepreciableBase - monthly * UsefulLifeMonths;
        if (remaining - monthly <= residual) return remaining;
        // The cap means the charge never pushes cumulative depreciation past DepreciableBase.
        return Math.Min(monthly, remaining);
    }

    /// <summary>Applies one recognised depreciation charge and advances the status as needed.</summary>
    public void RecordDepreciation(decimal amount)
    {
        // The amount is added without any cap or sign check; only the status step looks at what
        // remains.
        AccumulatedDepreciation = Math.Round(AccumulatedDepreciation + amount, 5);
        // Only an Active asset moves to FullyDepreciated, so a Disposed asset keeps its status
        // even if charges are recorded.
        if (RemainingDepreciableAmount <= 0m && Status == FixedAssetStatusEnum.Active)
        {
            Status = FixedAssetStatusEnum.FullyDepreciated;
        }
    }

    /// <summary>Marks the asset disposed/sold (sale / scrap / write-off).</summary>
    public void MarkDisposed(DateTime disposalDate, Guid disposalJournalId)
    {
        // There is no status guard, so this overwrites any earlier disposal date and journal.
        Status = FixedAssetStatusEnum.Disposed;
        DisposalDate = disposalDate;
        DisposalJournalId = disposalJournalId;
    }
}
