/*
 * Names a ledger account that receipts are taken into, per tenant, with an active flag for
 * retiring it. Create copies the name and account from args and leaves the record active. Update
 * patches only the fields the caller fills in.
 */
using RenneVel.GeneralLedger.Args.ReceiptAccount;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.ReceiptAccount;

public class ReceiptAccountEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; internal set; }

    public string DisplayName { get; internal set; }

    public Guid AccountId { get; internal set; }

    /// <summary>
    /// disable instead of delete once the account has been used.
    /// </summary>
    public bool IsActive { get; internal set; } = true; 

    /// <summary>
    /// Id-only constructor; every field stays at its default except IsActive, whose initializer
    /// makes it true.
    /// </summary>
    private ReceiptAccountEntity(Guid id)
        : base(id)
    {
    }

    private ReceiptAccountEntity(CreateReceiptAccountArgs args)
        : base(args.Id)
    {
        DisplayName = args.DisplayName;
        AccountId = args.AccountId;
    }

    public static ReceiptAccountEntity Create(CreateReceiptAccountArgs args)
    {
        return new ReceiptAccountEntity(args);
    }

    public void Update(UpdateReceiptAccountArgs args)
    {
        if (args.DisplayName != null)
            DisplayName = args.DisplayName;

        if (args.AccountId.HasValue)
            AccountId = args.AccountId.Value;

        // The flag can be set either way, so a retired receipt account can be made active again.
        if (args.IsActive.HasValue)
            IsActive = args.IsActive.Value;
    }
}
