/*
 * Journal line states Draft, Posted and Cancelled; an unset status reads as Draft.
 */
namespace RenneVel.GeneralLedger;

public enum JournalStatusEnum
{
    Draft,
    Posted,
    Cancelled
}
