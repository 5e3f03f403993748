/*
 * The system account roles, keyed by the identifiers that the data seeder stamps on the root
 * accounts. A role flagged IsSubLedgerParent holds one child account per party (patient,
 * physician, branch, receptionist, insurer, card acquirer, supplier), so AccountChangeGuard lets a
 * leaf below it go one level past the usual depth when the caller asks for it.
 */
namespace RenneVel.GeneralLedger.Account;

public sealed record AccountRole(string Identifier, bool IsSubLedgerParent);

public static class AccountRoleCatalog
{
    private static readonly Dictionary<string, AccountRole> Roles = new[]
    {
        "RevenueAccount", "DiscountAccount", "VisaAccount", "CashBankAccount", "CapitalAccount",
        "ExpenseAccount", "VatOutputPayable", "VatInputRecoverable", "VatSettlement", "UnearnedRevenue",
        "PatientBalanceLiability", "RetainedEarnings", "OpeningBalanceEquity", "FixedAssets",
        "AccumulatedDepreciation", "AssetDisposalGainLoss", "InventoryAsset", "Cogs", "AcquirerFeeExpense",
        "UnclassifiedReceivableSuspense", "ContractualAdjustment", "BadDebtExpense",
        "AllowanceForDoubtfulClaims", "CashOverShort", "WalletCashOutFee",
    }.Select(identifier => new AccountRole(identifier, false))
        .Concat(new[]
        {
            "PatientAccount", "PerformingPhysicianAccount", "ReferringPhysicianAccount", "BranchAccount",
            "ReceptionistAccount", "InsurerReceivable", "CardAcquirerReceivable", "TradePayables",
        }.Select(identifier => new AccountRole(identifier, true)))
        .ToDictionary(role => role.Identifier);

    /// <summary>The role of a system identifier, or null when the identifier is not a role.</summary>
    public static AccountRole? Find(string identifier)
        => Roles.TryGetValue(identifier, out var role) ? role : null;
}
