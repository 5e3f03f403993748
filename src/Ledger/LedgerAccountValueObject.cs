/*
 * Snapshot of an account's identity, classification, currency and balance, embedded in a ledger
 * line. Create copies every field from args without rounding. Equality is by value through
 * GetAtomicValues.
 */
using System.Collections.Generic;
using RenneVel.GeneralLedger;
using RenneVel.GeneralLedger.Args.Ledger;
using Volo.Abp.Domain.Values;

namespace RenneVel.GeneralLedger.Ledger;

public sealed class LedgerAccountValueObject : ValueObject
{
    public Guid AccountId { get; internal set; }
    public string Code { get; internal set; }
    public Guid? ParentId { get; internal set; }
    public string ArabicName { get; internal set; }
    public string EnglishName { get; internal set; }
    public AccountDefaultTypeEnum DefaultType { get; internal set; }
    public AccountTypeEnum AccountType { get; internal set; }
    public string Currency { get; internal set; }
    public decimal Balance { get; private set; }

    private LedgerAccountValueObject() { }

    public static LedgerAccountValueObject Create(CreateLedgerAccountArgs args)
    {
        return new LedgerAccountValueObject
        {
            AccountId = args.AccountId,
            Code = args.Code,
            ParentId = args.ParentId,
            ArabicName = args.ArabicName,
            EnglishName = args.EnglishName,
            DefaultType = args.DefaultType,
            AccountType = args.AccountType,
            Currency = args.Currency,
            Balance = args.Balance
        };
    }

    /// <summary>
    /// AccountId and ParentId are not compared, so snapshots of two different accounts with the
    /// same code, names, types, currency and balance count as equal.
    /// </summary>
    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return Code;
        yield return ArabicName;
        yield return EnglishName;
        yield return DefaultType;
        yield return AccountType;
        yield return Currency;
        yield return Balance;
    }
}
