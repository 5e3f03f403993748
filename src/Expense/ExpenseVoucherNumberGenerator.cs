/*
 * Hands out voucher counter values from ExpenseVoucherCounterEntity rows, one row per tenant,
 * branch, fiscal year and series: the first call for a combination creates its row at 1, later
 * calls add one to LastValue.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace RenneVel.GeneralLedger.Expense;

public class ExpenseVoucherNumberGenerator : IExpenseVoucherNumberGenerator, ITransientDependency
{
    private readonly IRepository<ExpenseVoucherCounterEntity, Guid> CounterRepository;

    public ExpenseVoucherNumberGenerator(IRepository<ExpenseVoucherCounterEntity, Guid> counterRepository)
    {
        CounterRepository = counterRepository;
    }

    public async Task<long> NextValueAsync(Guid? tenantId, Guid branchId, int fiscalYear, ExpenseVoucherSeriesEnum series)
    {
        var counter = await CounterRepository.FirstOrDefaultAsync(x =>
            x.TenantId == tenantId && x.BranchId == branchId && x.FiscalYear == fiscalYear && x.Series == series);

        if (counter == null)
        {
            counter = new ExpenseVoucherCounterEntity(Guid.NewGuid(), tenantId, branchId, fiscalYear, series) { LastValue = 1 };
            await CounterRepository.InsertAsync(counter, autoSave: true);
            return counter.LastValue;
        }

        counter.LastValue++;
        await CounterRepository.UpdateAsync(counter, autoSave: true);
        return counter.LastValue;
    }
}
