/*
 * Payment instrument kinds; an unset type reads as Cash.
 */
namespace RenneVel.GeneralLedger;

public enum PaymentInstrumentTypeEnum
{
    Cash,
    BankTransfer,
    Cheque,
    Wallet
}
