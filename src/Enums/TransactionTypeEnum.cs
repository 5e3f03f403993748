/*
 * Journal transaction kinds: Original, the default, or Reversal.
 */
namespace RenneVel.GeneralLedger;

public enum TransactionTypeEnum
{
    Original,
    Reversal
}
