/*
 * A tenant's ledger line, pairing an account snapshot and a journal snapshot with its own debit
 * and credit balances. Create builds both snapshots from the nested args. It then routes both
 * balances through the setters, which round them to 5 decimals.
 */
using RenneVel.GeneralLedger.Args.Ledger;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Ledger;

public class LedgerEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
{
    public Guid? TenantId { get; internal set; }
    public string Code { get; internal set; }
    public LedgerAccountValueObject Account { get; internal set; }
    public LedgerJournalValueObject Journal { get; internal set; }
    public decimal DebitBalance { get; private set; }
    public decimal CreditBalance { get; private set; }

    private LedgerEntity()
    {

    }

    private LedgerEntity(CreateLedgerArgs args) : base(args.Id)
    {
        Code = args.Code;
        Account = LedgerAccountValueObject.Create(args.Account);
        Journal = LedgerJournalValueObject.Create(args.Journal);
        SetDebitBalance(args.DebitBalance);
        SetCreditBalance(args.CreditBalance);
    }

    public static LedgerEntity Create(CreateLedgerArgs args)
    {
        return new LedgerEntity(args);
    }

    /// <summary>
    /// Math.Round here rounds midpoints to even, so 1.234565 becomes 1.23456 and 1.234575 becomes
    /// 1.23458; both setters can also be called after creation.
    /// </summary>
    public void SetDebitBalance(decimal debit) => DebitBalance = Math.Round(debit, 5);
    public void SetCreditBalance(decimal credit) => CreditBalance = Math.Round(credit, 5);
}
