/*
 * Provides read access to ledger rows through an ABP repository. GetAsync loads one row by id.
 * CreateFilteredQuery starts from the repository's IQueryable and adds optional filters for
 * account, sub-account and request-date range. It returns the query unexecuted inside an Ok
 * result, so the caller decides paging, sorting and when it runs.
 */
using RenneVel.GeneralLedger.Args.Ledger;
using FluentResults;
using Melteria.Shared.Domain.Managers;
using Volo.Abp.Domain.Repositories;

namespace RenneVel.GeneralLedger.Ledger
{
    public class LedgerManager(IRepository<LedgerEntity, Guid> repository) : ILedgerManager
    {
        private readonly IRepository<LedgerEntity, Guid> Repository = repository;
        public async Task<Result<LedgerEntity>> GetAsync(Guid id)
        {
            var entity = await Repository.GetAsync(id);
            return Result.Ok(entity);
        }
        public async Task<Result<IQueryable<LedgerEntity>>> CreateFilteredQuery(LedgerCreateFilteredQueryArgs args)
        {
            var query = await Repository.GetQueryableAsync();

            // Once any account id is given, rows whose account has no ParentId are dropped. The HasValue
            // test runs first, so the Guid cast only ever sees a row that has a value.
            if (args.AccountIds != null && args.AccountIds.Length > 0)
                query = query.Where(
                    x =>
                        x.Account.ParentId.HasValue
                        && args.AccountIds.Contains((Guid)x.Account.ParentId)
                );

            // An empty or null sub-account array adds no filter at all; it does not mean "match
            // nothing".
            if (args.SubAccountIds != null && args.SubAccountIds.Length > 0)
                query = query.Where(
                    x =>
                        args.SubAccountIds.Contains(x.Account.AccountId)
                );

            // Both bounds are inclusive and compare full date-times, so an EndDate at midnight
            // excludes rows stamped later on that same day.
            if (args.StartDate.HasValue && args.EndDate.HasValue)
                query = query.Where(x => x.Journal.RequestDate >= args.StartDate && x.Journal.RequestDate <= args.EndDate);
            else if (args.StartDate.HasValue)
                query = query.Where(x => x.Journal.RequestDate >= args.StartDate);
            else if (args.EndDate.HasValue)
                query = query.Where(x => x.Journal.RequestDate <= args.EndDate);
            return Result.Ok(query);
        }
    }
}
