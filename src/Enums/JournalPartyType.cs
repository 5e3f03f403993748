/*
 * Party kinds on a journal line; Patient is value 0.
 */
namespace RenneVel.GeneralLedger;

public enum JournalPartyType
{
    Patient,
    PerformingPhysician,
    ReferringPhysician,
    Insurer,
    Supplier,
    Branch,
    Receptionist
}
