/*
 * Input for one journal line, and the filter for listing lines by accounts and date range.
 */
namespace RenneVel.GeneralLedger.Args.Journal;

public class CreateJournalArgs
{
    public Guid Id { get; set; }
    public Guid AccountId { get; set; }
    public DateTime RequestDate { get; set; }
    public decimal Debit { get; set; }
    public decimal Credit { get; set; }
    public decimal ForeignCurrencyDebit { get; set; }
    public decimal ForeignCurrencyCredit { get; set; }
    public string? Notes { get; set; }
    public string? ReferenceId { get; set; }
    /// <summary>
    /// Not defaulted: an unset rate is 0, and the example sets 1.
    /// </summary>
    public decimal ExchangeRate { get; set; }
    public Guid? OrderId { get; set; }
    public Guid? OriginalJournalId { get; set; }
    public Guid? UserShiftId { get; set; }
    public Guid? BranchId { get; set; }
    public JournalPartyType? PartyType { get; set; }
    public Guid? PartyId { get; set; }
    public DateTime? ServiceMonth { get; set; }
    /// <summary>
    /// TransactionType, EntryType and Status default to Original, Manual and Draft, their first
    /// values, when left unset as they are in the example.
    /// </summary>
    public TransactionTypeEnum TransactionType { get; set; }
    public EntryTypeEnum EntryType { get; set; }
    public JournalStatusEnum Status { get; set; }
}

public class JournalCreateFilteredQueryArgs
{
    public List<Guid>? AccountIds { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}
