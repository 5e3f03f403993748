/*
 * The five account classes; Asset, value 0, is the default.
 */
namespace RenneVel.GeneralLedger;

public enum AccountTypeEnum
{
    Asset,
    Liability,
    Equity,
    Revenue,
    Expense
}
