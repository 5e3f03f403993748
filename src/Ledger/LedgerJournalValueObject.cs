/*
 * Snapshot of one journal entry's id, account, request date, and debit and credit amounts,
 * compared by value. Create copies the args as given, without rounding.
 */
using System.Collections.Generic;
using RenneVel.GeneralLedger;
using RenneVel.GeneralLedger.Args.Ledger;
using Volo.Abp.Domain.Values;

namespace RenneVel.GeneralLedger.Ledger;

public sealed class LedgerJournalValueObject : ValueObject
{
    public Guid JournalId { get; internal set; }
    public Guid AccountId { get; internal set; }
    public DateTime RequestDate { get; internal set; }

    public decimal Debit { get; private set; }
    public decimal Credit { get; private set; }
    private LedgerJournalValueObject() { }

    public static LedgerJournalValueObject Create(CreateLedgerJournalArgs args)
    {
        return new LedgerJournalValueObject
        {
            JournalId = args.JournalId,
            AccountId = args.AccountId,
            RequestDate = args.RequestDate,
            Credit = args.Credit,
            Debit = args.Debit
        };
    }

    /// <summary>
    /// Unlike the account snapshot, every field here takes part in equality, including both ids and
    /// the full request timestamp.
    /// </summary>
    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return JournalId;
        yield return AccountId;
        yield return RequestDate;
        yield return Credit;
        yield return Debit;
    }
}
