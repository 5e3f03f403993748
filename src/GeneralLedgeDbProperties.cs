/*
 * Holds the module's database settings: a fixed connection-string name plus a table prefix and
 * schema that can be reassigned.
 */
namespace RenneVel.GeneralLedger;

public static class GeneralLedgeDbProperties
{
    public const string ConnectionStringName = "GeneralLedger";
    public static string DbTablePrefix { get; set; } = "GeneralLedger";
    public static string? DbSchema { get; set; } = null;
}
