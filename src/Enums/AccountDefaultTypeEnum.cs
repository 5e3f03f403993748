/*
 * Byte-backed normal side of an account: Debit is 0, Credit is 1.
 */
namespace RenneVel.GeneralLedger;

public enum AccountDefaultTypeEnum : byte
{
    Debit,
    Credit
}
