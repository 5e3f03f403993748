/*
 * Declares an assigner that gives a branch to the listed journals and returns an int count.
 */
namespace RenneVel.GeneralLedger.Journal;

public interface IJournalBranchAssigner
{
    Task<int> AssignMissingBranchAsync(
        Guid branchId,
        IReadOnlyCollection<Guid> journalIds);
}
