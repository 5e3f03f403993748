/*
 * Opening balance batch states; an unset status reads as Draft.
 */
namespace RenneVel.GeneralLedger;

public enum OpeningBalanceBatchStatus
{
    Draft,
    Posted,
    Reversed
}
