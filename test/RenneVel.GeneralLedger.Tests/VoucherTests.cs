/*
 * Checks voucher number issuing against formats supplied through test settings, including how
 * sequences are counted and the fallback pattern used when a format is empty or malformed, when
 * its result is too long, or when a series has no format.
 */
using RenneVel.GeneralLedger.Expense;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Tests;

public class VoucherTests() : GeneralLedgerTestBase(new()
{
    ["Settings:GeneralLedger.Expenses.CashVoucherNumberFormat"] = "{0}/{1}/{2:0000}",
    ["Settings:GeneralLedger.Expenses.ChequeVoucherNumberFormat"] = "{0}-{20}-{2}"
})
{
    private static readonly DateTime Date2025 = new(2025, 3, 1);

    private Task<string> IssueAsync(ExpenseVoucherSeriesEnum series, Guid branchId, string branchName = "Main", DateTime? date = null)
        => Get<ExpenseVoucherNumberIssuer>().IssueAsync(series, branchId, branchName, date ?? Date2025);

    [Fact]
    public async Task Numbers_follow_the_setting_and_count_per_branch_year_series_and_tenant()
    {
        var branch = Guid.NewGuid();

        // Format argument 0 is the branch name, 1 the year and 2 the sequence padded to four
        // digits; the counter is kept per branch, year, series and tenant, so each change below
        // starts again at 1.
        Assert.Equal("Main/2025/0001", await IssueAsync(ExpenseVoucherSeriesEnum.Cash, branch));
        Assert.Equal("Main/2025/0002", await IssueAsync(ExpenseVoucherSeriesEnum.Cash, branch));
        Assert.Equal("East/2025/0001", await IssueAsync(ExpenseVoucherSeriesEnum.Cash, Guid.NewGuid(), "East"));
        Assert.Equal("Main/2026/0001", await IssueAsync(ExpenseVoucherSeriesEnum.Cash, branch, date: new DateTime(2026, 1, 2)));
        using (Get<ICurrentTenant>().Change(Guid.NewGuid()))
            Assert.Equal("Main/2025/0001", await IssueAsync(ExpenseVoucherSeriesEnum.Cash, branch));
    }

    [Fact]
    public async Task Malformed_or_too_long_formats_and_the_receipt_series_use_the_fallback()
    {
        var branch = Guid.NewGuid();

        // The cheque format names argument 20, which the test treats as malformed; the fallback is
        // the series prefix, the year and a six-digit sequence.
        Assert.Equal("CHV-2025-000001", await IssueAsync(ExpenseVoucherSeriesEnum.Cheque, branch));
        Assert.Equal("CPV-2025-000001", await IssueAsync(ExpenseVoucherSeriesEnum.Cash, branch, new string('B', 30)));
        Assert.Equal("RCV-2025-000001", await IssueAsync(ExpenseVoucherSeriesEnum.Receipt, branch));
    }
}

public class VoucherEmptySettingTests() : GeneralLedgerTestBase(new()
{
    ["Settings:GeneralLedger.Expenses.CashVoucherNumberFormat"] = ""
})
{
    // With no branch id and an empty cash format, the fallback number is expected.
    [Fact]
    public async Task An_empty_setting_gives_the_fallback()
        => Assert.Equal("CPV-2025-000001", await Get<ExpenseVoucherNumberIssuer>()
            .IssueAsync(ExpenseVoucherSeriesEnum.Cash, null, "Main", new DateTime(2025, 5, 5)));
}
