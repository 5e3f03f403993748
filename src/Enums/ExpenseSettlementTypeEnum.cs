/*
 * Expense settlement routes: Cash by default, then Cheque, Payable and PettyCash.
 */
namespace RenneVel.GeneralLedger;

public enum ExpenseSettlementTypeEnum
{
    Cash,
    Cheque,
    Payable,
    PettyCash
}
