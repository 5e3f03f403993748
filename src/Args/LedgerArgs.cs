/*
 * Input for a ledger row that carries account fields, journal-line fields, and debit and credit
 * balances, plus the filter for querying rows.
 */
namespace RenneVel.GeneralLedger.Args.Ledger;

public class CreateLedgerArgs
{
    public Guid Id { get; set; }
    public string Code { get; set; } = null!;
    public CreateLedgerAccountArgs Account { get; set; } = null!;
    public CreateLedgerJournalArgs Journal { get; set; } = null!;
    public decimal DebitBalance { get; set; }
    public decimal CreditBalance { get; set; }
}

public class CreateLedgerAccountArgs
{
    public Guid AccountId { get; set; }
    public string Code { get; set; } = null!;
    public Guid? ParentId { get; set; }
    public string ArabicName { get; set; } = null!;
    public string EnglishName { get; set; } = null!;
    public AccountDefaultTypeEnum DefaultType { get; set; }
    public AccountTypeEnum AccountType { get; set; }
    /// <summary>
    /// Currency is a single string here, not the id, name and code that CreateAccountArgs takes.
    /// </summary>
    public string Currency { get; set; } = null!;
    public decimal Balance { get; set; }
}

public class CreateLedgerJournalArgs
{
    public Guid JournalId { get; set; }
    public Guid AccountId { get; set; }
    public DateTime RequestDate { get; set; }
    public decimal Debit { get; set; }
    public decimal Credit { get; set; }
}

public class LedgerCreateFilteredQueryArgs
{
    /// <summary>
    /// Arrays here, where the journal filter uses a list.
    /// </summary>
    public Guid[]? AccountIds { get; set; }
    public Guid[]? SubAccountIds { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}
