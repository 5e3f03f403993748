/*
 * Marks the general ledger's localization resource; its texts are in GeneralLedgerResource.resx
 * beside this file, read through IStringLocalizer<GeneralLedgerResource>.
 */
namespace RenneVel.GeneralLedger.Localization;

public class GeneralLedgerResource
{
}
