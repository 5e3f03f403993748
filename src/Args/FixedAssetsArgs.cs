/*
 * Input shapes for fixed asset categories, assets, depreciation rows and asset edits; bought and
 * take-on assets share one base, and asset updates are split into a descriptive shape and a
 * depreciation-settings shape.
 */
namespace RenneVel.GeneralLedger.Args.FixedAssets;

public class CreateFixedAssetCategoryArgs
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public int DefaultUsefulLifeMonths { get; set; }
    public Guid? AssetAccountId { get; set; }
    public Guid? AccumulatedDepreciationAccountId { get; set; }
    public Guid? DepreciationExpenseAccountId { get; set; }
}

public class UpdateFixedAssetCategoryArgs
{
    public string? Name { get; set; }
    public int? DefaultUsefulLifeMonths { get; set; }
    public bool ClearAccounts { get; set; }
    public Guid? AssetAccountId { get; set; }
    public Guid? AccumulatedDepreciationAccountId { get; set; }
    public Guid? DepreciationExpenseAccountId { get; set; }
}

public class CreateFixedAssetDepreciationArgs
{
    public Guid Id { get; set; }
    public Guid FixedAssetId { get; set; }
    /// <summary>
    /// Year and Month sit beside PeriodDate, and the row also records the journal that posted it
    /// and the posting date.
    /// </summary>
    public int Year { get; set; }
    public int Month { get; set; }
    public DateTime PeriodDate { get; set; }
    public decimal Amount { get; set; }
    public Guid JournalId { get; set; }
    public DateTime PostedDate { get; set; }
}

/// <summary>The fields that a bought asset and a take-on asset share.</summary>
public abstract class FixedAssetArgsBase
{
    public Guid Id { get; set; }
    public string Code { get; set; } = null!;
    public string Name { get; set; } = null!;
    public string? Description { get; set; }
    public Guid CategoryId { get; set; }
    public decimal Cost { get; set; }
    public decimal SalvageValue { get; set; }
    public DateTime AcquisitionDate { get; set; }
    public int UsefulLifeMonths { get; set; }
    public decimal? AnnualRatePercent { get; set; }
    public DateTime? DepreciationStartDate { get; set; }
    public Guid? BranchId { get; set; }
}

public class CreateFixedAssetArgs : FixedAssetArgsBase
{
    /// <summary>
    /// StraightLineMonthly is the enum's only value and its default, so leaving this unset still
    /// picks it.
    /// </summary>
    public DepreciationMethodEnum DepreciationMethod { get; set; }
    public Guid? AcquisitionJournalId { get; set; }
}

/// <summary>
/// A take-on asset has no method or acquisition journal here; it carries an opening accumulated
/// depreciation and a depreciated-through date instead.
/// </summary>
public class CreateTakeOnFixedAssetArgs : FixedAssetArgsBase
{
    public decimal OpeningAccumulatedDepreciation { get; set; }
    public DateTime DepreciatedThroughDate { get; set; }
}

public class UpdateFixedAssetDescriptiveArgs
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public Guid? CategoryId { get; set; }
}

public class UpdateFixedAssetDepreciationSettingsArgs
{
    /// <summary>
    /// Every field is nullable; the method is wrapped in Nullable so that it can be left unset,
    /// unlike on the create shape.
    /// </summary>
    public DepreciationMethodEnum? DepreciationMethod { get; set; }
    public decimal? AnnualRatePercent { get; set; }
    public DateTime? DepreciationStartDate { get; set; }
    public Guid? BranchId { get; set; }
}
