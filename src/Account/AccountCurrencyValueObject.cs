/*
 * Captures an account's currency as a copied id, name and code, with no link back to a currency
 * record. Equality compares all three values.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Values;

namespace RenneVel.GeneralLedger.Account;

public sealed class AccountCurrencyValueObject : ValueObject
{
    public Guid CurrencyId { get; init; }
    public string CurrencyName { get; init; }
    public string CurrencyCode { get; init; }

    private AccountCurrencyValueObject() { }

    public static AccountCurrencyValueObject Create(
        Guid currencyId,
        string currencyName,
        string currencyCode)
    {
        return new AccountCurrencyValueObject
        {
            CurrencyId = currencyId,
            CurrencyName = currencyName,
            CurrencyCode = currencyCode
        };
    }

    /// <summary>
    /// Two instances are equal only when the id, name and code all match, so the same currency id
    /// with a different name counts as a different value.
    /// </summary>
    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return CurrencyId;
        yield return CurrencyName;
        yield return CurrencyCode;
    }
}
