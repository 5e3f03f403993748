/*
 * Expense voucher series: Cash by default, then Cheque and Receipt.
 */
namespace RenneVel.GeneralLedger;

public enum ExpenseVoucherSeriesEnum
{
    Cash,
    Cheque,
    Receipt
}
