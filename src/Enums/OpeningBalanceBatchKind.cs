/*
 * Opening balance batch kinds; an unset kind reads as TrialBalance.
 */
namespace RenneVel.GeneralLedger;

public enum OpeningBalanceBatchKind
{
    TrialBalance,
    CutoverZero,
    PatientReconciliation
}
