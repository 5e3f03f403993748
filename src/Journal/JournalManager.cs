/*
 * Manages journal lines. It loads them, inserts them after refusing any line aimed at a group
 * account, announces each insert on the local event bus, changes status, and builds filtered
 * queries. CreateListAsync feeds each line through CreateAsync one at a time, so the postable
 * check and the event apply to each line.
 */
using RenneVel.GeneralLedger.Args.Journal;
using RenneVel.GeneralLedger.Localization;
using FluentResults;
using Melteria.Shared.Domain.Managers;
using Microsoft.Extensions.Localization;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace RenneVel.GeneralLedger.Journal;

public class JournalManager(
    IRepository<JournalEntity, Guid> journalRepository,
    IRepository<GeneralLedger.Account.AccountEntity, Guid> accountRepository,
    ILocalEventBus localEventBus,
    IStringLocalizer<GeneralLedgerResource> localizer) : IJournalManager
{
    private readonly IRepository<JournalEntity, Guid> JournalRepository = journalRepository;
    private readonly IRepository<GeneralLedger.Account.AccountEntity, Guid> AccountRepository = accountRepository;
    private readonly ILocalEventBus LocalEventBus = localEventBus;
    private readonly IStringLocalizer<GeneralLedgerResource> Localizer = localizer;

    public async Task<Result<JournalEntity>> GetAsync(Guid id)
    {
        var entity = await JournalRepository.GetAsync(id);
        return Result.Ok(entity);
    }

    public async Task<Result<JournalEntity>> CreateAsync(JournalEntity entity)
    {
        // A journal line may NOT be posted to a NON-POSTABLE (group) account. Group accounts are
        // header/structure nodes — real balances must live on postable leaf accounts.
        var account = await AccountRepository.FindAsync(entity.AccountId);
        // A missing account does not block the insert. Only an account that is found with
        // IsPostable false makes CreateAsync return a failed result, carrying the account code in
        // its message.
        if (account != null && !account.IsPostable)
            return Result.Fail<JournalEntity>(Localizer["ChartOfAccountsAccountNotPostable", account.Code].Value);

        // The insert does not ask for an immediate save, so it persists with the surrounding unit
        // of work.
        await JournalRepository.InsertAsync(entity);
        // Passing true defers publication until the unit of work completes, so handlers see the
        // event only after the insert commits. A null tenant is sent as Guid.Empty.
        await LocalEventBus.PublishAsync(new JournalCreated
        {
            TenantId = entity.TenantId ?? Guid.Empty,
            AccountId = entity.AccountId,
            TransactionType = entity.TransactionType,
            OriginalJournalId = entity.OriginalJournalId,
            Credit = entity.Credit,
            Debit = entity.Debit,
        }, true);
        return Result.Ok(entity);
    }
    public async Task ChangeStatusAsync(Guid id, JournalStatusEnum status)
    {
        var entry = await JournalRepository.GetAsync(id);
        entry.SetStatus(status);
        // autoSave forces the status change to be flushed right away instead of waiting for the
        // unit of work.
        await JournalRepository.UpdateAsync(entry, autoSave: true);
    }
    /// <summary>
    /// A refused line adds null to the list, through ValueOrDefault of a failed result, and does
    /// not stop later lines. The returned result is Ok whatever happened to individual lines.
    /// </summary>
    public async Task<Result<List<JournalEntity>>> CreateListAsync(List<JournalEntity> entityList)
    {
        var results = new List<JournalEntity>();
        foreach (var entity in entityList)
        {
            var createdEntity = await CreateAsync(entity);
            results.Add(createdEntity.ValueOrDefault);
        }
        return Result.Ok(results);
    }
    public async Task<Result<IQueryable<JournalEntity>>> CreateFilteredQuery(JournalCreateFilteredQueryArgs? args)
    {
        var query = await JournalRepository.GetQueryableAsync();
        // A null args object yields the whole journal table, unfiltered.
        if (args != null)
        {
            // The account filter switches on only if at least one id is non-empty. Once on, it
            // matches against the whole array, empty ids included.
            query = query.WhereIf(args.AccountIds != null && args.AccountIds.Any(x => x != Guid.Empty), x => args.AccountIds!.Contains(x.AccountId));
            // WhereIf adds the predicate only when the condition holds. Both date bounds are
            // inclusive.
            query = query.WhereIf(args.StartDate != null, x => x.RequestDate >= args.StartDate);
            query = query.WhereIf(args.EndDate != null, x => x.RequestDate <= args.EndDate);
        }
        return Result.Ok(query);
    }
}
