/*
 * Defines a journal line: an account, a request date, domestic and foreign debit and credit, an
 * exchange rate, and optional links to an order, shift, branch, party or earlier journal. Create
 * is the only way to build a populated line. It stores the arguments, moves ServiceMonth to the
 * first day of its month, and requires party type and party id to be both set or both absent. The
 * five amount fields pass through their setters, so every stored amount is rounded to five
 * decimals, both at creation and on later calls.
 */
using RenneVel.GeneralLedger.Args.Journal;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Journal;

public class JournalEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
{
    public Guid? TenantId { get; set; }
    // General Params
    public Guid AccountId { get; internal set; }
    public DateTime RequestDate { get; internal set; }
    public decimal Debit { get; private set; }
    public decimal Credit { get; private set; }
    public decimal ForeignCurrencyDebit { get; private set; }
    public decimal ForeignCurrencyCredit { get; private set; }
    public string? Notes { get; internal set; }
    public string? ReferenceId { get; internal set; }
    public decimal ExchangeRate { get; private set; }
    public Guid? OrderId { get; private set; }

    public Guid? OriginalJournalId { get; private set; }
    public Guid? UserShiftId { get; private set; }
    public Guid? BranchId { get; private set; }
    public JournalPartyType? PartyType { get; private set; }
    public Guid? PartyId { get; private set; }
    /// <summary>
    /// The service month this journal is for, normalised to the first day of that month.
    /// Null when not given.
    /// </summary>
    public DateTime? ServiceMonth { get; private set; }
    public TransactionTypeEnum TransactionType { get; private set; }
    public EntryTypeEnum EntryType { get; private set; }
    public JournalStatusEnum Status { get; private set; }

    /// <summary>
    /// Parameterless constructor left for EF Core materialisation; it skips every validation and
    /// rounding step.
    /// </summary>
    private JournalEntity() { }
    private JournalEntity(CreateJournalArgs args) : base(args.Id)
    {
        AccountId = args.AccountId;
        RequestDate = args.RequestDate;
        Notes = args.Notes;
        ReferenceId = args.ReferenceId;
        OrderId = args.OrderId;
        OriginalJournalId = args.OriginalJournalId;
        TransactionType = args.TransactionType;
        EntryType = args.EntryType;
        Status = args.Status;
        UserShiftId = args.UserShiftId;
        BranchId = args.BranchId;
        PartyType = args.PartyType;
        PartyId = args.PartyId;
        // Only year and month are kept, so any day and time in the same month give the same stored
        // value, with Kind Unspecified.
        ServiceMonth = NormalizeServiceMonth(args.ServiceMonth);
        // This check runs after the fields are assigned but throws before the entity is returned,
        // so an inconsistent party never leaves Create.
        EnsurePartyIsConsistent(PartyType, PartyId);

        SetDebit(args.Debit);
        SetCredit(args.Credit);
        SetForeignCurrencyDebit(args.ForeignCurrencyDebit);
        SetForeignCurrencyCredit(args.ForeignCurrencyCredit);
        SetExchangeRate(args.ExchangeRate);
    }
    public static JournalEntity Create(CreateJournalArgs args)
    {
        return new JournalEntity(args);
    }

    private static void EnsurePartyIsConsistent(JournalPartyType? partyType, Guid? partyId)
    {
        // Passing a party type with a null PartyId, or a PartyId with no type, throws the
        // localised business error; two nulls pass.
        if (partyType.HasValue != partyId.HasValue)
        {
            throw new BusinessException("GeneralLedger:JournalPartyTypePartyIdMismatch");
        }
    }

    private static DateTime? NormalizeServiceMonth(DateTime? serviceMonth)
    {
        if (!serviceMonth.HasValue) return null;
        // A value falling mid-month late in the evening becomes the first of that month at
        // midnight, so the time of day is discarded.
        return new DateTime(serviceMonth.Value.Year, serviceMonth.Value.Month, 1, 0, 0, 0, DateTimeKind.Unspecified);
    }

    public void SetStatus(JournalStatusEnum status)
    {
        Status = status;
    }

    public void SetDebit(decimal debit)
    {
        // Math.Round with no mode uses banker's rounding: 1.234565 becomes 1.23456 and 1.234575
        // becomes 1.23458.
        Debit = Math.Round(debit, 5);
    }

    public void SetCredit(decimal credit)
    {
        Credit = Math.Round(credit, 5);
    }

    public void SetForeignCurrencyDebit(decimal debit)
    {
        ForeignCurrencyDebit = Math.Round(debit, 5);
    }

    public void SetForeignCurrencyCredit(decimal credit)
    {
        ForeignCurrencyCredit = Math.Round(credit, 5);
    }

    public void SetExchangeRate(decimal exchangeRate)
    {
        // The rate gets the same five-decimal banker's rounding as the amounts.
        ExchangeRate = Math.Round(exchangeRate, 5);
    }
}
