/*
 * Holds a fixed-asset category: a name, a default useful life in months, and three optional ledger
 * accounts for asset cost, accumulated depreciation and depreciation expense. Create copies the
 * arguments as given. Update is a partial edit: a null argument keeps the current value, and a
 * ClearAccounts flag resets all three accounts together.
 */
using RenneVel.GeneralLedger.Args.FixedAssets;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.FixedAssets;

public class FixedAssetCategoryEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
{
    public Guid? TenantId { get; internal set; }
    public string Name { get; internal set; } = null!;
    public int DefaultUsefulLifeMonths { get; internal set; }
    public Guid? AssetAccountId { get; internal set; }
    public Guid? AccumulatedDepreciationAccountId { get; internal set; }
    public Guid? DepreciationExpenseAccountId { get; internal set; }

    private FixedAssetCategoryEntity() { }

    private FixedAssetCategoryEntity(CreateFixedAssetCategoryArgs args) : base(args.Id)
    {
        Name = args.Name;
        DefaultUsefulLifeMonths = args.DefaultUsefulLifeMonths;
        AssetAccountId = args.AssetAccountId;
        AccumulatedDepreciationAccountId = args.AccumulatedDepreciationAccountId;
        DepreciationExpenseAccountId = args.DepreciationExpenseAccountId;
    }

    public static FixedAssetCategoryEntity Create(CreateFixedAssetCategoryArgs args) => new FixedAssetCategoryEntity(args);

    /// <summary>
    /// The Name, useful-life and account arguments are optional overrides. A zero useful life is
    /// applied as given when its value is present.
    /// </summary>
    public void Update(UpdateFixedAssetCategoryArgs args)
    {
        Name = args.Name ?? Name;
        if (args.DefaultUsefulLifeMonths.HasValue)
            DefaultUsefulLifeMonths = args.DefaultUsefulLifeMonths.Value;
        // ClearAccounts takes precedence: any account ids passed alongside it are ignored. It is
        // also the only way to null an account, and it nulls all three at once.
        if (args.ClearAccounts)
        {
            AssetAccountId = null;
            AccumulatedDepreciationAccountId = null;
            DepreciationExpenseAccountId = null;
        }
        else
        {
            // The ?? fallback means a null id can never clear a single account here.
            AssetAccountId = args.AssetAccountId ?? AssetAccountId;
            AccumulatedDepreciationAccountId = args.AccumulatedDepreciationAccountId ?? AccumulatedDepreciationAccountId;
            DepreciationExpenseAccountId = args.DepreciationExpenseAccountId ?? DepreciationExpenseAccountId;
        }
    }
}
