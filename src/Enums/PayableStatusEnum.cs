/*
 * Payable settlement states; an unset status reads as Open.
 */
namespace RenneVel.GeneralLedger;

public enum PayableStatusEnum
{
    Open,
    Partial,
    Settled
}
