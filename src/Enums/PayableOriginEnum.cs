/*
 * Payable origins; an unset origin reads as Manual.
 */
namespace RenneVel.GeneralLedger;

public enum PayableOriginEnum
{
    Manual,
    Expense,
    Procurement
}
