/*
 * The identifiers of the park roots: one root per account type ("CoaPark" + type name, for example
 * CoaParkAsset) that takes the accounts a chart-of-accounts import cannot place.
 */
namespace RenneVel.GeneralLedger.ChartOfAccountsImport;

public static class CoaParkCatalog
{
    public const string ParkIdentifierPrefix = "CoaPark";

    public static string ParkIdentifierOf(AccountTypeEnum accountType) => ParkIdentifierPrefix + accountType;

    public static bool IsParkIdentifier(string identifier)
        => Enum.GetValues<AccountTypeEnum>().Any(type => ParkIdentifierOf(type) == identifier);
}
