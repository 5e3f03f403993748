/*
 * Depreciation methods; StraightLineMonthly is the sole value and the default.
 */
namespace RenneVel.GeneralLedger;

public enum DepreciationMethodEnum
{
    StraightLineMonthly
}
