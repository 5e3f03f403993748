/*
 * Decides whether changes to the account tree are allowed and returns a Result that carries the
 * localized message of the first rule broken. Create, move and park checks share the tree rules:
 * the parent must exist and match the account type, and the tree must stay within
 * MaxAccountLevels. Move and relocation also reject a parent inside the account's own subtree, and
 * relocation skips the depth limits. The nature and delete checks look at balance and journal
 * rows; delete also checks child accounts and expense references. The depth checks read the
 * parent's Depth, an unmapped value that starts at 0 and changes only through ApplyHierarchy.
 */
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenneVel.GeneralLedger.Expense;
using RenneVel.GeneralLedger.Journal;
using RenneVel.GeneralLedger.Localization;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace RenneVel.GeneralLedger.Account;

public class AccountChangeGuard : DomainService
{
    /// <summary>
    /// Depth is zero-based, so parent.Depth + 2 is the one-based level a child would occupy. For
    /// example, a parent at Depth 3 gives 5, which is allowed, and a parent at Depth 4 gives 6,
    /// which is rejected; the deepest normal account therefore sits at Depth 4.
    /// </summary>
    public const int MaxAccountLevels = 5;

    private readonly IRepository<AccountEntity, Guid> AccountRepository;
    private readonly IRepository<JournalEntity, Guid> JournalRepository;
    private readonly IRepository<ExpenseCategoryEntity, Guid> ExpenseCategoryRepository;
    private readonly IRepository<ExpenseEntity, Guid> ExpenseRepository;
    private readonly IStringLocalizer<GeneralLedgerResource> Localizer;

    public AccountChangeGuard(
        IRepository<AccountEntity, Guid> accountRepository,
        IRepository<JournalEntity, Guid> journalRepository,
        IRepository<ExpenseCategoryEntity, Guid> expenseCategoryRepository,
        IRepository<ExpenseEntity, Guid> expenseRepository,
        IStringLocalizer<GeneralLedgerResource> localizer)
    {
        AccountRepository = accountRepository;
        JournalRepository = journalRepository;
        ExpenseCategoryRepository = expenseCategoryRepository;
        ExpenseRepository = expenseRepository;
        Localizer = localizer;
    }

    /// <summary>Validates new account creation.
    /// <para>
    /// <paramref name="allowSubLedgerLeaf"/> lifts the depth check only when the parent is a
    /// sub-ledger parent. All other validations stay active.
    /// </para></summary>
    public async Task<Result> ValidateCreateAsync(AccountEntity entity, bool allowSubLedgerLeaf = false)
    {
        // A root account is checked only for a defined AccountType value, with no depth check.
        if (!entity.ParentId.HasValue)
        {
            return Enum.IsDefined(typeof(AccountTypeEnum), entity.AccountType)
                ? Result.Ok()
                : Result.Fail(Localizer["ChartOfAccountsAccountTypeInvalid"].Value);
        }

        var parent = await AccountRepository.FindAsync(entity.ParentId.Value);
        if (parent == null)
            return Result.Fail(Localizer["ChartOfAccountsParentNotFound"].Value);

        // Example: a sub-ledger parent at Depth 4 with allowSubLedgerLeaf set to true skips the
        // depth check, so the child lands at Depth 5, one level past the usual limit. The type
        // match below still applies.
        if (!(allowSubLedgerLeaf && IsSubLedgerParent(parent)) && parent.Depth + 2 > MaxAccountLevels)
            return Result.Fail(Localizer["ChartOfAccountsMaxDepthExceeded"].Value);

        if (parent.AccountType != entity.AccountType)
            return Result.Fail(Localizer["ChartOfAccountsParentTypeMismatch"].Value);

        return Result.Ok();
    }

    public async Task<Result> ValidateMoveAsync(AccountEntity entity, Guid? newParentId)
    {
        // An unchanged parent, including null to null, passes before the system-account test, so
        // edits that do not move a system account are not blocked.
        if (newParentId == entity.ParentId)
            return Result.Ok();

        // Any non-null Identifier marks a system account that cannot be moved.
        if (entity.Identifier != null)
            return Result.Fail(Localizer["ChartOfAccountsSystemAccountNotMovable"].Value);

        // Moving to the top level needs no parent, type or depth check.
        if (!newParentId.HasValue)
            return Result.Ok();

        if (newParentId.Value == entity.Id)
            return Result.Fail(Localizer["ChartOfAccountsParentIsSelf"].Value);

        var parent = await AccountRepository.FindAsync(newParentId.Value);
        if (parent == null)
            return Result.Fail(Localizer["ChartOfAccountsParentNotFound"].Value);

        // This fails fast, with the plain max-depth message, before the more expensive tree walks.
        // The later height check repeats this test with the subtree height added.
        if (parent.Depth + 2 > MaxAccountLevels)
            return Result.Fail(Localizer["ChartOfAccountsMaxDepthExceeded"].Value);

        if (parent.AccountType != entity.AccountType)
            return Result.Fail(Localizer["ChartOfAccountsParentTypeMismatch"].Value);

        // This walks up from the new parent. Reaching the moved account means the new parent lies
        // inside its subtree, and that would create a cycle.
        if (await IsDescendantAsync(newParentId.Value, entity.Id))
            return Result.Fail(Localizer["ChartOfAccountsParentIsSelf"].Value);

        // Example: with the parent at Depth 2, a subtree of height 1 gives 2 + 2 + 1 = 5 and
        // passes, while a subtree of height 2 gives 6 and fails.
        var subtreeHeight = await GetSubtreeHeightAsync(entity.Id);
        if (parent.Depth + 2 + subtreeHeight > MaxAccountLevels)
            return Result.Fail(Localizer["ChartOfAccountsMoveWouldExceedMaxDepth"].Value);

        return Result.Ok();
    }

    // Relaxed twin of ValidateMoveAsync for the import path: there is no system-account
    // check, so a system account may be moved. The parent-is-self and descendant-parent
    // cycle checks are kept.
    public async Task<Result> ValidateRelocationAsync(AccountEntity entity, Guid? newParentId)
    {
        // No depth or subtree-height limit is applied on this path, and an unchanged non-null
        // parent is checked again rather than short-circuited.
        if (!newParentId.HasValue)
            return Result.Ok();

        if (newParentId.Value == entity.Id)
            return Result.Fail(Localizer["ChartOfAccountsParentIsSelf"].Value);

        var parent = await AccountRepository.FindAsync(newParentId.Value);
        if (parent == null)
            return Result.Fail(Localizer["ChartOfAccountsParentNotFound"].Value);

        if (parent.AccountType != entity.AccountType)
            return Result.Fail(Localizer["ChartOfAccountsParentTypeMismatch"].Value);

        if (await IsDescendantAsync(newParentId.Value, entity.Id))
            return Result.Fail(Localizer["ChartOfAccountsParentIsSelf"].Value);

        return Result.Ok();
    }

    // Validates parking an account under the park root: the account must be parkable,
    // share the root's account type, and its subtree must fit within MaxAccountLevels.
    public async Task<Result> ValidateParkAsync(AccountEntity entity, AccountEntity parkRoot)
    {
        // An account that already sits directly under the park root passes with no further checks.
        if (entity.ParentId == parkRoot.Id)
            return Result.Ok();

        if (!IsParkable(entity))
            return Result.Fail(Localizer["ChartOfAccountsSystemAccountNotMovable"].Value);

        if (parkRoot.AccountType != entity.AccountType)
            return Result.Fail(Localizer["ChartOfAccountsParentTypeMismatch"].Value);

        // Example: a park root at Depth 0 with a subtree of height 3 gives 0 + 2 + 3 = 5, which
        // fits; height 4 would fail.
        var subtreeHeight = await GetSubtreeHeightAsync(entity.Id);

        if (parkRoot.Depth + 2 + subtreeHeight > MaxAccountLevels)
            return Result.Fail(Localizer["ChartOfAccountsMoveWouldExceedMaxDepth"].Value);

        return Result.Ok();
    }

    /// <summary>
    /// An account is parkable when it has no identifier, or when it is a root account whose
    /// identifier is neither a catalog role nor a park identifier.
    /// </summary>
    public static bool IsParkable(AccountEntity entity) =>
        entity.Identifier == null
        || entity.ParentId == null
        && AccountRoleCatalog.Find(entity.Identifier) == null
        && !RenneVel.GeneralLedger.ChartOfAccountsImport.CoaParkCatalog.IsParkIdentifier(entity.Identifier);

    // The account's default type is its normal balance side (debit or credit). It is locked
    // once the account has history: a non-zero balance or any journal row against it.
    public async Task<Result> ValidateNatureChangeAsync(AccountEntity entity, AccountDefaultTypeEnum newDefaultType)
    {
        // An unchanged nature passes without touching the database.
        if (newDefaultType == entity.DefaultType)
            return Result.Ok();

        // A non-zero balance short-circuits the query. If the balance is zero, any journal row
        // still locks the nature, for example postings that net back to zero.
        var hasHistory = entity.Balance != decimal.Zero
            || await (await JournalRepository.GetQueryableAsync())
                .AnyAsync(j => j.AccountId == entity.Id);

        return hasHistory
            ? Result.Fail(Localizer["ChartOfAccountsNatureLocked"].Value)
            : Result.Ok();
    }

    public async Task<Result> ValidateDeleteAsync(Guid id)
    {
        // The checks run in a fixed order, and only the first failure is reported. For example, a
        // system account that has children reports the system-account message.
        var entity = await AccountRepository.FindAsync(id);
        if (entity == null)
            return Result.Fail(Localizer["ChartOfAccountsAccountNotFound"].Value);

        if (entity.Identifier != null)
            return Result.Fail(Localizer["ChartOfAccountsSystemAccountNotDeletable"].Value);

        if (await HasChildrenAsync(id))
            return Result.Fail(Localizer["ChartOfAccountsHasChildren"].Value);

        var hasJournals = await (await JournalRepository.GetQueryableAsync()).AnyAsync(j => j.AccountId == id);
        if (hasJournals)
            return Result.Fail(Localizer["ChartOfAccountsHasJournalEntries"].Value);

        if (entity.Balance != decimal.Zero)
            return Result.Fail(Localizer["ChartOfAccountsHasBalance"].Value);

        // References from expense categories and from expenses, as sub-account or as cash/bank
        // account, block deletion even when the account is otherwise empty.
        var isExpenseSubAccount = await (await ExpenseCategoryRepository.GetQueryableAsync())
            .AnyAsync(c => c.ExpenseSubAccountId == id);
        if (isExpenseSubAccount)
            return Result.Fail(Localizer["ChartOfAccountsUsedByExpenseCategory"].Value);

        var isExpenseCashBankAccount = await (await ExpenseRepository.GetQueryableAsync())
            .AnyAsync(e => e.CashBankAccountId == id);
        if (isExpenseCashBankAccount)
            return Result.Fail(Localizer["ChartOfAccountsUsedByExpense"].Value);

        return Result.Ok();
    }

    /// <summary>
    /// Only an identifier that maps to a catalog role flagged as a sub-ledger parent counts; an
    /// unknown identifier yields false.
    /// </summary>
    private static bool IsSubLedgerParent(AccountEntity parent)
    {
        if (parent.Identifier == null)
            return false;
        var role = AccountRoleCatalog.Find(parent.Identifier);
        return role?.IsSubLedgerParent ?? false;
    }

    /// <summary>
    /// Walks up the ParentId chain from candidateId, one lookup per step, and returns true if
    /// ancestorId is reached, including when candidateId is ancestorId itself. It walks the whole
    /// chain, since relocation has no depth limit, and returns false on a missing parent, at a
    /// root, or on an account it has already visited.
    /// </summary>
    private async Task<bool> IsDescendantAsync(Guid candidateId, Guid ancestorId)
    {
        var visited = new HashSet<Guid>();
        var current = await AccountRepository.FindAsync(candidateId);
        while (current != null && visited.Add(current.Id))
        {
            if (current.Id == ancestorId)
                return true;
            if (!current.ParentId.HasValue)
                return false;
            current = await AccountRepository.FindAsync(current.ParentId.Value);
        }
        return false;
    }

    /// <summary>
    /// Measures the height level by level, with one query per level; a leaf has height 0. Example:
    /// an account with a child and a grandchild finds children (height 1), then grandchildren
    /// (height 2), then none, and returns 2. The loop stops after height reaches MaxAccountLevels +
    /// 1, which already fails every depth test.
    /// </summary>
    private async Task<int> GetSubtreeHeightAsync(Guid id)
    {
        var height = 0;
        var frontier = new List<Guid> { id };
        while (frontier.Count > 0 && height <= MaxAccountLevels)
        {
            var children = await (await AccountRepository.GetQueryableAsync())
                .Where(a => a.ParentId.HasValue && frontier.Contains(a.ParentId.Value))
                .Select(a => a.Id)
                .ToListAsync();
            if (children.Count == 0)
                return height;
            height++;
            frontier = children;
        }

        return height;
    }

    private async Task<bool> HasChildrenAsync(Guid id)
    {
        return await (await AccountRepository.GetQueryableAsync()).AnyAsync(a => a.ParentId == id);
    }
}
