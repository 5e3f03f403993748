/*
 * Input shapes for creating, updating and searching accounts; CreateAccountByIdentifierArgs adds
 * no fields, so it differs from CreateAccountArgs only in type.
 */
namespace RenneVel.GeneralLedger.Args.Account;

public class CreateAccountArgs
{
    public Guid Id { get; set; }
    /// <summary>
    /// null! only silences the nullable warning; the string stays null until it is set.
    /// </summary>
    public string Code { get; set; } = null!;
    public Guid? ParentId { get; set; }
    public string ArabicName { get; set; } = null!;
    public string EnglishName { get; set; } = null!;
    public AccountDefaultTypeEnum DefaultType { get; set; }
    public AccountTypeEnum AccountType { get; set; }
    public Guid CurrencyId { get; set; }
    public string CurrencyName { get; set; } = null!;
    public string CurrencyCode { get; set; } = null!;
    public decimal Balance { get; set; }
    /// <summary>
    /// True by default, so an account is postable unless the caller clears the flag, as the example
    /// does for its group account.
    /// </summary>
    public bool IsPostable { get; set; } = true;
}

/// <summary>Creation args of a system account that the seeder stamps with an identifier.</summary>
public class CreateAccountByIdentifierArgs : CreateAccountArgs
{
}

public class UpdateAccountArgs
{
    public string? Code { get; set; }
    public Guid? ParentId { get; set; }
    public string? ArabicName { get; set; }
    public string? EnglishName { get; set; }
    public AccountDefaultTypeEnum? DefaultType { get; set; }
}

public class AccountCreateFilteredQueryArgs
{
    public string? KeyWord { get; set; }
}
