/*
 * Represents one ledger account in a tenant's tree, linked to its parent through ParentId.
 * Creation copies the args and rounds the balance to five decimals. RootId and Depth start as the
 * account's own id and 0; they are not mapped, so code that relies on them must set them through
 * ApplyHierarchy. Balance changes go through UpdateBalance, which rounds the value and raises a
 * local BalanceUpdated event. The import methods overwrite names, parent and postability without
 * validation; the rules for those changes sit in AccountChangeGuard.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using RenneVel.GeneralLedger.Args.Account;
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Account;

public class AccountEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
{
    private const string IdentifierKey = "Identifier";

    public Guid? TenantId { get; internal set; }

    public string Code { get; internal set; }

    public Guid? ParentId { get; internal set; }

    public string ArabicName { get; internal set; }

    public string EnglishName { get; internal set; }


    public AccountDefaultTypeEnum DefaultType { get; internal set; }



    public AccountTypeEnum AccountType { get; internal set; }

    public AccountCurrencyValueObject Currency { get; internal set; }
    /// <summary>
    /// A non-null Identifier marks a system account: AccountChangeGuard then refuses to move or
    /// delete it, and parks it only when it is a root without a catalog or park identifier.
    /// </summary>
    public string Identifier { get; internal set; }


    [NotMapped]
    public Guid RootId { get; internal set; }
    [NotMapped]
    public int Depth { get; internal set; }

    /// <summary>
    /// The account's balance in its own currency.
    /// </summary>
    public decimal Balance { get; private set; }

    /// <summary>
    /// When false, the account is a structural group (header) that takes no postings.
    /// </summary>
    public bool IsPostable { get; internal set; } = true;

    private AccountEntity()
    { }

    private AccountEntity(CreateAccountArgs args) : base(args.Id)
    {
        Code = args.Code;
        ParentId = args.ParentId;
        ArabicName = args.ArabicName;
        EnglishName = args.EnglishName;
        DefaultType = args.DefaultType;
        AccountType = args.AccountType;
        Currency = AccountCurrencyValueObject.Create(
                     args.CurrencyId,
                     args.CurrencyName,
                     args.CurrencyCode);
        // Math.Round with no mode rounds midpoints to even: 1.000005 becomes 1.00000, and 1.000015
        // becomes 1.00002.
        Balance = Math.Round(args.Balance, 5);
        RootId = args.Id;
        Depth = 0;
        IsPostable = args.IsPostable;
    }

    public static AccountEntity Create(CreateAccountArgs args)
    {
        return new AccountEntity(args);
    }

    public void UpdateBalance(decimal balance)
    {
        Balance = Math.Round(balance, 5);
        AddLocalEvent(new BalanceUpdated(this.TenantId, this.Id, Balance));
    }

    /// <summary>
    /// The account Code is kept on this path; ApplyRelocatedValues is the variant that also
    /// replaces it.
    /// </summary>
    public void ApplyImportedValues(string arabicName, string englishName, Guid? parentId, bool isPostable)
    {
        ArabicName = arabicName;
        EnglishName = englishName;
        ParentId = parentId;
        IsPostable = isPostable;
    }

    // Import path: moves and renames an account, including its code.
    public void ApplyRelocatedValues(string code, string arabicName, string englishName, Guid? parentId, bool isPostable)
    {
        Code = code;
        ArabicName = arabicName;
        EnglishName = englishName;
        ParentId = parentId;
        IsPostable = isPostable;
    }

    public void SetPostable(bool isPostable)
    {
        IsPostable = isPostable;
    }

    /// <summary>
    /// This is the only way to change RootId and Depth after construction, and the guard's depth
    /// checks read Depth from the parent.
    /// </summary>
    public void ApplyHierarchy(Guid rootId, int depth)
    {
        RootId = rootId;
        Depth = depth;
    }

    public void UpdateIdentifier(string identifier)
    {
        Identifier = identifier;
    }

    /// <summary>
    /// Exposes the private key constant to callers; nothing else in this class reads it.
    /// </summary>
    public static string GetIdentifierKey() => IdentifierKey;
}
