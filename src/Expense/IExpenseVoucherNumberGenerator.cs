/*
 * Declares a generator of the next voucher number for each tenant, branch, fiscal year and expense
 * series.
 */
using RenneVel.GeneralLedger.Journal;

namespace RenneVel.GeneralLedger.Expense;

public interface IExpenseVoucherNumberGenerator
{
    Task<long> NextValueAsync(
        Guid? tenantId,
        Guid branchId,
        int fiscalYear,
        ExpenseVoucherSeriesEnum series);
}
