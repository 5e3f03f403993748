/*
 * Applies domain rules to general ledger accounts stored in one repository: lookups, keyword
 * queries, restoring soft-deleted rows, and creating, editing, moving, parking and deleting
 * accounts. Create, update, relocate, park and delete calls first ask AccountChangeGuard to
 * validate, and they return its errors before touching the entity. Saves then go through
 * StampHierarchyAsync, which derives RootId and Depth from the stored parent.
 * SaveWithHierarchyAsync passes the new values to IAccountSubtreeRestamper so that descendants
 * follow. Balance updates skip the guard and the hierarchy and save the adjusted balance directly.
 */
using RenneVel.GeneralLedger.Args.Account;
using RenneVel.GeneralLedger.AccountType;
using FluentResults;
using Melteria.Shared.Domain;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Channels;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using RenneVel.GeneralLedger.ChartOfAccount;

namespace RenneVel.GeneralLedger.Account;

public class AccountManager : DomainService
{
    private readonly IRepository<AccountEntity, Guid> AccountRepository;
    private readonly AccountChangeGuard ChangeGuard;
    private readonly IAccountSubtreeRestamper SubtreeRestamper;

    /// <summary>
    /// Resolved from the lazy provider on each access, and used only to switch off the soft-delete
    /// filter while restoring.
    /// </summary>
    private IDataFilter DataFilter => LazyServiceProvider.LazyGetRequiredService<IDataFilter>();

    public AccountManager(
        IRepository<AccountEntity, Guid> accountRepository,
        AccountChangeGuard changeGuard,
        IAccountSubtreeRestamper subtreeRestamper)
    {
        AccountRepository = accountRepository;
        ChangeGuard = changeGuard;
        SubtreeRestamper = subtreeRestamper;
    }

    public async Task<Result<AccountEntity>> GetAsync(Guid id)
    {
        // A missing row becomes the "Account not found" failure; any other error from the
        // lookup reaches the caller.
        try
        {
            var entity = await AccountRepository.GetAsync(id);
            return Result.Ok(entity);
        }
        catch (EntityNotFoundException)
        {
            return Result.Fail("Account not found");
        }
    }

    public async Task<Result<AccountEntity>> GetByIdentifierAsync(string identifier)
    {
        var account = await AccountRepository.FirstOrDefaultAsync(x => x.Identifier == identifier);
        if (account == null)
            return Result.Fail("Account not found");

        return Result.Ok(account);
    }
    /// <summary>
    /// Runs the same identifier lookup as GetByIdentifierAsync and returns the matched account
    /// itself.
    /// </summary>
    public async Task<Result<AccountEntity>> GetParentAccountByIdentifierAsync(string identifier)
    {
        var account = await AccountRepository.FirstOrDefaultAsync(x => x.Identifier == identifier);
        if (account == null)
            return Result.Fail("Account not found");

        return Result.Ok(account);


    }

    /// <summary>
    /// Returns the query without running it, so callers can page or project before it executes. A
    /// null or whitespace keyword leaves it unfiltered, and null names are skipped so they never
    /// take part in the match.
    /// </summary>
    public async Task<Result<IQueryable<AccountEntity>>> CreateFilteredQuery(AccountCreateFilteredQueryArgs args)
    {
        var query = await AccountRepository.GetQueryableAsync();

        if (!string.IsNullOrWhiteSpace(args.KeyWord))
        {
            query = query.Where(x =>
                x.Identifier.Contains(args.KeyWord) ||
                (x.EnglishName != null && x.EnglishName.Contains(args.KeyWord)) ||
                (x.ArabicName != null && x.ArabicName.Contains(args.KeyWord))
            );
        }

        return Result.Ok(query);
    }

    /// <summary>
    /// True when <paramref name="ancestorId"/> is an ancestor of <paramref name="accountId"/>,
    /// walking the account hierarchy upward. Returns false when the account does not exist.
    /// </summary>
    public async Task<bool> IsUnderAsync(Guid ancestorId, Guid accountId)
    {
        var current = await AccountRepository.FindAsync(accountId);
        // Counts parent hops, so at most 64 parent lookups are made before the walk gives up and
        // returns false. Example: with C under B under A, IsUnderAsync(A, C) loads C, sees parent
        // B, loads B, sees parent A and returns true.
        var depth = 0;
        while (current != null)
        {
            if (current.ParentId == ancestorId)
                return true;

            if (current.ParentId == null || ++depth > 64)
                break;

            current = await AccountRepository.FindAsync(current.ParentId.Value);
        }

        return false;
    }

    /// <summary>
    /// Restores a soft-deleted account with the given identifier so it is reused
    /// instead of being re-created as a duplicate.
    /// </summary>
    public async Task<Result<AccountEntity>> RestoreDeletedByIdentifierAsync(string identifier)
    {
        // The soft-delete filter is off only inside this block, so deleted rows can be matched
        // here and the filter is back on once the block ends.
        using (DataFilter.Disable<ISoftDelete>())
        {
            var entity = await AccountRepository.FirstOrDefaultAsync(x =>
                x.Identifier == identifier && x.IsDeleted);

            if (entity == null)
                return Result.Fail("Account not found");

            // All three soft-delete fields are cleared so the row reads as a live account again.
            entity.IsDeleted = false;
            entity.DeletionTime = null;
            entity.DeleterId = null;

            Logger.LogWarning(
                "General ledger account {AccountId} ({Identifier}) was soft-deleted and has been restored instead of re-created as a duplicate.",
                entity.Id,
                identifier);

            var updated = await AccountRepository.UpdateAsync(entity, autoSave: true);
            return Result.Ok(updated);
        }
    }

    public async Task<Result<AccountEntity>> CreateAsync(AccountEntity entity, bool allowSubLedgerLeaf = false)
    {
        // Validation comes first so that a rejected account is neither stamped nor inserted.
        var guard = await ChangeGuard.ValidateCreateAsync(entity, allowSubLedgerLeaf);
        if (guard.IsFailed)
            return Result.Fail(guard.Errors);

        // Must run before the insert, because the stored RootId and Depth come from the parent
        // that is already persisted.
        await StampHierarchyAsync(entity);
        await AccountRepository.InsertAsync(entity, autoSave: true);
        return Result.Ok(entity);

    }

    public async Task<Result<AccountEntity>> UpdateAsync(AccountEntity entity, UpdateAccountArgs args)
    {
        // Each guard runs only when its field is supplied. Both run before any field is copied, so
        // a failure leaves the entity unchanged.
        if (args.DefaultType is { } defaultType)
        {
            var natureGuard = await ChangeGuard.ValidateNatureChangeAsync(entity, defaultType);
            if (natureGuard.IsFailed)
                return Result.Fail(natureGuard.Errors);
        }

        if (args.ParentId is { } parentId)
        {
            var moveGuard = await ChangeGuard.ValidateMoveAsync(entity, parentId);
            if (moveGuard.IsFailed)
                return Result.Fail(moveGuard.Errors);
        }

        // A null argument keeps the current value, so this method can never clear a field to null.
        entity.Code = args.Code ?? entity.Code;
        entity.ParentId = args.ParentId ?? entity.ParentId; // Use new value if provided, otherwise keep existing
        entity.ArabicName = args.ArabicName ?? entity.ArabicName;
        entity.EnglishName = args.EnglishName ?? entity.EnglishName;
        entity.DefaultType = args.DefaultType ?? entity.DefaultType;

        // With no forced restamp, descendants are restamped only when the recomputed root or depth
        // differs from the old one.
        var updatedEntity = await SaveWithHierarchyAsync(entity);
        return Result.Ok(updatedEntity);
    }

    /// <summary>
    /// Persists a hierarchy node. Unlike <see cref="UpdateAsync"/>, every field it carries
    /// is applied, including null values, and the descendants are re-stamped.
    /// </summary>
    public async Task<Result<AccountEntity>> UpdateHierarchyNodeAsync(AccountEntity entity, string? code, string? englishName, string? arabicName, AccountDefaultTypeEnum defaultType, Guid? parentId)
    {
        // Both guards always run here, since every value is applied. A null parentId makes the
        // account a root-level account at depth 0 once it is stamped.
        var natureGuard = await ChangeGuard.ValidateNatureChangeAsync(entity, defaultType);
        if (natureGuard.IsFailed)
            return Result.Fail(natureGuard.Errors);

        var moveGuard = await ChangeGuard.ValidateMoveAsync(entity, parentId);
        if (moveGuard.IsFailed)
            return Result.Fail(moveGuard.Errors);

        entity.Code = code;
        entity.EnglishName = englishName;
        entity.ArabicName = arabicName;
        entity.DefaultType = defaultType;
        entity.ParentId = parentId;

        var updatedEntity = await SaveWithHierarchyAsync(entity, restampDescendants: true);
        return Result.Ok(updatedEntity);
    }

    /// <summary>
    /// Moves an account to a new parent and applies the given name/code/posting values.
    /// Saving re-stamps the account's <see cref="AccountEntity.RootId"/> and its descendants.
    /// </summary>
    public async Task<Result<AccountEntity>> RelocateAsync(AccountEntity entity, string? code, string? englishName, string? arabicName, Guid? parentId, bool isPostable)
    {
        // Uses the relocation check rather than the separate nature and move checks used by the
        // update methods.
        var guard = await ChangeGuard.ValidateRelocationAsync(entity, parentId);
        if (guard.IsFailed)
            return Result.Fail(guard.Errors);

        entity.ApplyRelocatedValues(code, arabicName, englishName, parentId, isPostable);

        var updatedEntity = await SaveWithHierarchyAsync(entity, restampDescendants: true);
        return Result.Ok(updatedEntity);
    }

    /// <summary>
    /// Re-parents an account directly under the given root and returns the saved entity.
    /// </summary>
    public async Task<Result<AccountEntity>> ParkAsync(AccountEntity root, AccountEntity account)
    {
        // The guard takes the account first and the root second. On success the account is stamped
        // under the root at root depth + 1.
        var guard = await ChangeGuard.ValidateParkAsync(account, root);
        if (guard.IsFailed)
            return Result.Fail(guard.Errors);

        account.ParentId = root.Id;

        var updatedEntity = await SaveWithHierarchyAsync(account, restampDescendants: true);
        return Result.Ok(updatedEntity);
    }

    /// <summary>
    /// Applies a credit and debit amount to the balance of a general ledger account and saves it.
    /// </summary>
    /// <param name="entity">The general ledger account to update.</param>
    /// <param name="credit">The credit amount.</param>
    /// <param name="debit">The debit amount.</param>
    /// <returns>A Task containing a Result with the updated account.</returns>
    public async Task<Result<AccountEntity>> UpdateBalanceAsync(AccountEntity entity, decimal credit, decimal debit)

    {
        var balance = entity.Balance;

        // Any nature other than Credit is treated as debit-natured. Example: a Credit account at
        // 100 posted with credit 30 and debit 10 gains 20 and ends at 120; a debit-natured account
        // would end at 80.
        var journalAmount = entity.DefaultType == AccountDefaultTypeEnum.Credit
        ? credit - debit
        : debit - credit;

        balance += journalAmount;

        entity.UpdateBalance(balance);

        var updatedEntity = await AccountRepository.UpdateAsync(entity, autoSave: true);

        return Result.Ok(updatedEntity);
    }

    /// <summary>
    /// Deletes an account after the change guard has allowed the deletion.
    /// </summary>
    public async Task<Result> DeleteAsync(Guid id)
    {
        // The guard's failed result is returned as it stands, so callers see its own errors.
        var guard = await ChangeGuard.ValidateDeleteAsync(id);
        if (guard.IsFailed)
            return guard;

        await AccountRepository.DeleteAsync(id, autoSave: true);
        return Result.Ok();
    }

    /// <summary>
    /// Stamps <see cref="AccountEntity.RootId"/> and <see cref="AccountEntity.Depth"/> from the
    /// nearest ancestor: a root-level account is its own subtree root at depth 0, a child
    /// inherits its parent's subtree root and depth + 1. Loads the parent's persisted root.
    /// </summary>
    private async Task StampHierarchyAsync(AccountEntity entity)
    {
        if (entity.ParentId is null)
        {
            // A root-level account roots its own subtree, so its Id must already be set when this
            // runs.
            entity.ApplyHierarchy(entity.Id, depth: 0);
            return;
        }

        var parent = await AccountRepository.FindAsync(entity.ParentId.Value);
        if (parent is null)
        {
            // Defensive: an orphaned reference becomes its own root rather than failing the save.
            entity.ApplyHierarchy(entity.Id, depth: 0);
            return;
        }

        // An empty parent RootId means the parent was never stamped, so the parent itself is taken
        // as the root. Example: a parent at depth 2 with root R gives the child root R and depth
        // 3.
        entity.ApplyHierarchy(
            rootId: parent.RootId == Guid.Empty ? parent.Id : parent.RootId,
            depth: parent.Depth + 1);
    }

    private async Task<AccountEntity> SaveWithHierarchyAsync(AccountEntity entity, bool restampDescendants = false)
    {
        // The old values are captured before stamping so the comparison below can tell whether the
        // subtree position changed.
        var previousDepth = entity.Depth;
        var previousRootId = entity.RootId;

        await StampHierarchyAsync(entity);

        // The account is saved before its descendants are restamped, and the restamper receives
        // the new root and depth. Example: moving a depth-2 account to root level gives depth 0
        // and its own Id as root, so every descendant is restamped from those values.
        var updated = await AccountRepository.UpdateAsync(entity, autoSave: true);

        // A reparent that changes the subtree root or depth must propagate to every
        // descendant.
        if ((restampDescendants || entity.RootId != previousRootId) ||
            entity.Depth != previousDepth)
        {
            await SubtreeRestamper.RestampDescendantsAsync(
                entity.Id, entity.RootId, entity.Depth);
        }

        return updated;
    }

    public async Task<Result<decimal>> GetAccountBalanceAsync(Guid id)
    {
        // Unlike GetAsync above, a missing account is not turned into a failed Result, and the
        // exception from the repository call passes to the caller.
        var entity = await AccountRepository.GetAsync(id);
        return Result.Ok(entity.Balance);
    }

}
