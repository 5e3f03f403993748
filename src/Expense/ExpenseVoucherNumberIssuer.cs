/*
 * Turns a per-series counter value into voucher text. IssueAsync picks the setting key and
 * fallback for the series, gets the next value from the generator, reads the operator format, and
 * lets TryFormat accept or reject it before Format builds the fallback. Both paths pass the same
 * three arguments, so any format sees index 0 as the branch name, 1 as the fiscal year and 2 as
 * the counter value.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Settings;

namespace RenneVel.GeneralLedger.Expense;

/// <summary>
/// Issues voucher numbers: the fiscal year is the year of the expense date, the value is the next
/// counter value for the current tenant, branch, fiscal year and series, and the text comes from
/// the series' configured format (Cash and Cheque only). When no format is configured, or it is
/// invalid or yields more than 32 characters, the series' fallback format is used.
/// </summary>
public class ExpenseVoucherNumberIssuer : ITransientDependency
{
    /// <summary>
    /// The fallbacks use only the year and the value, padded to six digits: year 2024 and value 7
    /// give "CPV-2024-000007", and value 1234567 still prints in full as "CPV-2024-1234567".
    /// </summary>
    private const string CashFallback = "CPV-{1}-{2:000000}";
    private const string ChequeFallback = "CHV-{1}-{2:000000}";
    private const string ReceiptFallback = "RCV-{1}-{2:000000}";
    private const int MaxVoucherNoLength = 32;

    private readonly ISettingProvider _settingProvider;
    private readonly ICurrentTenant _currentTenant;
    private readonly IExpenseVoucherNumberGenerator _generator;

    public ExpenseVoucherNumberIssuer(
        ISettingProvider settingProvider,
        ICurrentTenant currentTenant,
        IExpenseVoucherNumberGenerator generator)
    {
        _settingProvider = settingProvider;
        _currentTenant = currentTenant;
        _generator = generator;
    }

    public async Task<string> IssueAsync(
        ExpenseVoucherSeriesEnum series,
        Guid? branchId,
        string branchName,
        DateTime expenseDate)
    {
        // Receipt has no setting key, so its vouchers always use the fallback; an unknown series
        // throws here, before any counter value is taken.
        var (formatKey, fallback) = series switch
        {
            ExpenseVoucherSeriesEnum.Cash => ("GeneralLedger.Expenses.CashVoucherNumberFormat", CashFallback),
            ExpenseVoucherSeriesEnum.Cheque => ("GeneralLedger.Expenses.ChequeVoucherNumberFormat", ChequeFallback),
            ExpenseVoucherSeriesEnum.Receipt => (null, ReceiptFallback),
            _ => throw new ArgumentOutOfRangeException(nameof(series), series, null),
        };

        // The fiscal year is the calendar year of the expense date, so a date in January 2025
        // counts under 2025.
        var fiscalYear = expenseDate.Year;
        var value = await _generator.NextValueAsync(
            _currentTenant.Id,
            branchId ?? Guid.Empty,
            fiscalYear,
            series);
        // The counter value is taken before the format is read, so a rejected format still yields
        // the same value, just in fallback text.
        var format = formatKey is null ? null : await _settingProvider.GetOrNullAsync(formatKey);

        var formatted = TryFormat(format, branchName, fiscalYear, value);
        return formatted ?? Format(fallback, branchName, fiscalYear, value);
    }

    /// <summary>Applies the operator format; <c>null</c> when the format is empty, lacks the value
    /// placeholder, is malformed, or the result exceeds the 32-character column.</summary>
    private static string TryFormat(string? format, string branchName, int fiscalYear, long value)
    {
        // Requiring "{2" keeps configured numbers unique by forcing the counter value into them;
        // the check is textual, so a string such as "{20}" passes here and is then rejected by the
        // FormatException handler.
        if (string.IsNullOrWhiteSpace(format) || !format.Contains("{2", StringComparison.Ordinal))
            return null;

        try
        {
            var result = Format(format, branchName, fiscalYear, value);
            return result.Length <= MaxVoucherNoLength ? result : null;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    /// <summary>
    /// Invariant culture keeps digits and padding the same whatever the thread culture, and a null
    /// branch name prints as empty text.
    /// </summary>
    private static string Format(string format, string branchName, int fiscalYear, long value)
        => string.Format(CultureInfo.InvariantCulture, format, branchName ?? string.Empty, fiscalYear, value);
}
