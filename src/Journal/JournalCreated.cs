/*
 * Local event published by JournalManager for each journal line it inserts.
 */
namespace RenneVel.GeneralLedger.Journal;

public class JournalCreated
{
    public Guid TenantId { get; set; }
    public Guid AccountId { get; set; }
    public TransactionTypeEnum TransactionType { get; set; }
    public Guid? OriginalJournalId { get; set; }
    public decimal Credit { get; set; }
    public decimal Debit { get; set; }
}
