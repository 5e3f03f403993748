/*
 * Exercises AccountManager over the account tree: lookups by id and identifier, keyword queries,
 * ancestry checks, restore of soft-deleted accounts, the guard rules on create, update, relocate
 * and park, balance updates, and the order of delete refusals. Each test builds its accounts
 * through CreateAccountAsync and CreateSystemAccountAsync from the base class, calls the manager,
 * and checks either the returned FluentResults value or its single error text. Some checks reload
 * rows to prove that a change was saved, and Recorder exposes the logged warnings and published
 * events. In the depth traces below, a root sits at depth 0.
 */
using RenneVel.GeneralLedger.Account;
using RenneVel.GeneralLedger.Args.Account;
using RenneVel.GeneralLedger.Args.Expense;
using RenneVel.GeneralLedger.Expense;
using RenneVel.GeneralLedger.Journal;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace RenneVel.GeneralLedger.Tests;

public class AccountTests : GeneralLedgerTestBase
{
    private AccountManager Manager => Get<AccountManager>();

    /// <summary>
    /// Asserts that the result carries exactly one error and returns its message. A refusal that
    /// reports several errors, or none, therefore fails the check instead of passing on the first
    /// one.
    /// </summary>
    private static string Message(FluentResults.ResultBase result) => Assert.Single(result.Errors).Message;

    [Fact]
    public async Task Get_by_id_returns_the_account_and_a_missing_id_the_not_found_text()
    {
        var account = await CreateAccountAsync("1000");

        Assert.Equal("1000", (await Manager.GetAsync(account.Id)).Value.Code);
        // A missing id yields a failed result with this text rather than an exception, unlike
        // GetAccountBalanceAsync in the last test.
        Assert.Equal("Account not found", Message(await Manager.GetAsync(Guid.NewGuid())));
    }

    [Fact]
    public async Task Get_by_identifier_and_parent_by_identifier()
    {
        var cash = await CreateSystemAccountAsync("CashBankAccount");

        Assert.Equal(cash.Id, (await Manager.GetByIdentifierAsync("CashBankAccount")).Value.Id);
        // For an account that carries the identifier itself, the parent lookup by that identifier
        // returns the same account. An unknown identifier gives a failed result instead of
        // throwing.
        Assert.Equal(cash.Id, (await Manager.GetParentAccountByIdentifierAsync("CashBankAccount")).Value.Id);
        Assert.True((await Manager.GetByIdentifierAsync("Nothing")).IsFailed);
    }

    [Fact]
    public async Task Keyword_query_matches_names_and_identifier_and_no_keyword_returns_all()
    {
        await CreateAccountAsync("Cash box");
        await CreateAccountAsync("Bank");
        await CreateSystemAccountAsync("PatientAccount");

        // Only "Cash box" matches "Cash". "Patient" finds the system account through its
        // PatientAccount identifier. A keyword of a single space counts as no keyword, so all
        // three accounts come back.
        Assert.Equal(new[] { "Cash box" }, (await Manager.CreateFilteredQuery(new AccountCreateFilteredQueryArgs { KeyWord = "Cash" })).Value.Select(a => a.Code).ToArray());
        Assert.Single((await Manager.CreateFilteredQuery(new AccountCreateFilteredQueryArgs { KeyWord = "Patient" })).Value);
        Assert.Equal(3, (await Manager.CreateFilteredQuery(new AccountCreateFilteredQueryArgs { KeyWord = " " })).Value.Count());
    }

    [Fact]
    public async Task IsUnder_walks_up_the_tree()
    {
        var a = await CreateAccountAsync("A");
        var b = await CreateAccountAsync("B", a);
        var c = await CreateAccountAsync("C", b);

        // The first argument is the possible ancestor: a sits two levels above c, so (a, c) is
        // true and the reverse is false. An unknown descendant id gives false rather than an
        // error.
        Assert.True(await Manager.IsUnderAsync(a.Id, c.Id));
        Assert.False(await Manager.IsUnderAsync(c.Id, a.Id));
        Assert.False(await Manager.IsUnderAsync(a.Id, Guid.NewGuid()));
    }

    [Fact]
    public async Task Restore_brings_back_a_soft_deleted_account_and_logs_a_warning()
    {
        var account = await CreateSystemAccountAsync("VisaAccount");
        // Deleting through the repository only marks the row. The lookup by identifier then fails
        // because reads hide soft-deleted accounts.
        await Get<IRepository<AccountEntity, Guid>>().DeleteAsync(account.Id);
        Assert.True((await Manager.GetByIdentifierAsync("VisaAccount")).IsFailed);

        // Restore clears IsDeleted and the stored DeletionTime and logs a warning that names the
        // identifier. A second restore fails because no deleted account with that identifier is
        // left.
        var restored = await Manager.RestoreDeletedByIdentifierAsync("VisaAccount");

        Assert.False(restored.Value.IsDeleted);
        Assert.Null((await ReloadAsync<AccountEntity>(account.Id)).DeletionTime);
        Assert.Contains(Recorder.Warnings, w => w.Contains("VisaAccount"));
        Assert.True((await Manager.RestoreDeletedByIdentifierAsync("VisaAccount")).IsFailed);
    }

    [Fact]
    public async Task Create_stamps_root_and_depth_and_applies_the_guard_rules()
    {
        // Depths run 1 at 0, 11 at 1, 111 at 2 and 1111 at 3, so PatientAccount lands at depth 4
        // with root's id as its RootId.
        var root = await CreateAccountAsync("1");
        var chain = root;
        foreach (var code in new[] { "11", "111", "1111" })
            chain = await CreateAccountAsync(code, chain);
        var patients = await CreateSystemAccountAsync("PatientAccount", chain);
        Assert.Equal((root.Id, 4), (patients.RootId, patients.Depth));

        // Each call builds a new account coded X and returns the single refusal text. The parent
        // and type vary so that each call trips one guard.
        async Task<string> Refusal(Guid? parentId, AccountTypeEnum type = AccountTypeEnum.Asset, bool subLedgerLeaf = false)
            => Message(await Manager.CreateAsync(AccountEntity.Create(new CreateAccountArgs
            { Id = Guid.NewGuid(), Code = "X", ParentId = parentId, AccountType = type }), subLedgerLeaf));

        // Type 99 is no AccountTypeEnum member and is refused even without a parent. A child of
        // PatientAccount would sit at depth 5 and is refused. A Liability account under the root
        // of default type breaks the type rule.
        Assert.Equal("The account type is not valid.", await Refusal(null, (AccountTypeEnum)99));
        Assert.Equal("The parent account was not found.", await Refusal(Guid.NewGuid()));
        Assert.Equal("The account tree cannot be deeper than the allowed number of levels.", await Refusal(patients.Id));
        Assert.Equal("The account type must match the parent account's type.", await Refusal(root.Id, AccountTypeEnum.Liability));
        // Allowing a sub-ledger leaf relaxes the depth guard, but the type guard still applies.
        Assert.Equal("The account type must match the parent account's type.", await Refusal(patients.Id, AccountTypeEnum.Liability, true));

        // The same depth-5 child is accepted once allowSubLedgerLeaf is true. The count of 6 is
        // the root, three chain accounts, PatientAccount and this leaf, so none of the refused
        // accounts was saved.
        var leaf = await Manager.CreateAsync(AccountEntity.Create(new CreateAccountArgs
        { Id = Guid.NewGuid(), Code = "P1", ParentId = patients.Id, AccountType = AccountTypeEnum.Asset }), allowSubLedgerLeaf: true);
        Assert.Equal(5, leaf.Value.Depth);
        Assert.Equal(6, await Get<IRepository<AccountEntity, Guid>>().GetCountAsync());
    }

    [Fact]
    public async Task Update_moves_an_account_and_restamps_its_descendants()
    {
        var x = await CreateAccountAsync("X");
        var y = await CreateAccountAsync("Y", x);
        var z = await CreateAccountAsync("Z", y);
        var r = await CreateAccountAsync("R");
        var s = await CreateAccountAsync("S", r);

        // y leaves x for s, which sits at depth 1 under r. y therefore becomes depth 2 with RootId
        // r, and its child z follows to depth 3. Code was not in the args and stays Y.
        var moved = await Manager.UpdateAsync(y, new UpdateAccountArgs { ParentId = s.Id, EnglishName = "Moved" });

        Assert.True(moved.IsSuccess);
        Assert.Equal((r.Id, 2, "Moved", "Y"), (y.RootId, y.Depth, y.EnglishName, y.Code));
        Assert.Equal((r.Id, 3), (z.RootId, z.Depth));
        // The assertions above read the in-memory y and z, which the manager changes in place.
        // This reload proves the new parent was saved.
        Assert.Equal(s.Id, (await ReloadAsync<AccountEntity>(y.Id)).ParentId);
    }

    [Fact]
    public async Task Update_refuses_a_nature_change_once_the_account_has_history()
    {
        // The nature guard trips both on a stored balance of 10 and on a journal whose debit and
        // credit are both 5. Any journal entry counts, not only a non-zero net.
        var withBalance = await CreateAccountAsync("B", balance: 10m);
        var withJournal = await CreateAccountAsync("J");
        await Get<IJournalManager>().CreateAsync(Journal(withJournal.Id, debit: 5m, credit: 5m));
        var fresh = await CreateAccountAsync("F");
        var toCredit = new UpdateAccountArgs { DefaultType = AccountDefaultTypeEnum.Credit, Code = "changed" };

        Assert.Equal("The account's nature cannot be changed once it has a balance or journal entries.", Message(await Manager.UpdateAsync(withBalance, toCredit)));
        Assert.True((await Manager.UpdateAsync(withJournal, toCredit)).IsFailed);
        // The refused update leaves Code as J although the args carried "changed", so a refusal
        // applies none of the requested fields.
        Assert.Equal("J", withJournal.Code);
        // An account with no balance and no journal may switch its nature to Credit.
        Assert.Equal(AccountDefaultTypeEnum.Credit, (await Manager.UpdateAsync(fresh, toCredit)).Value.DefaultType);
    }

    [Fact]
    public async Task Update_refuses_moves_that_break_the_tree_rules()
    {
        // Depths: root 0; system, a and b at 1; a1 and b1 at 2; b2 at 3; b3 at 4.
        var root = await CreateAccountAsync("1");
        var system = await CreateSystemAccountAsync("BranchAccount", root);
        var a = await CreateAccountAsync("A", root);
        var a1 = await CreateAccountAsync("A1", a);
        var b = await CreateAccountAsync("B", root);
        var b1 = await CreateAccountAsync("B1", b);
        var b2 = await CreateAccountAsync("B2", b1);
        var b3 = await CreateAccountAsync("B3", b2);

        async Task<string> Move(AccountEntity account, Guid parentId) => Message(await Manager.UpdateAsync(account, new UpdateAccountArgs { ParentId = parentId }));

        Assert.Equal("A system account cannot be moved.", await Move(system, b.Id));
        Assert.Equal("An account cannot be placed under itself or under one of its own sub-accounts.", await Move(a, a.Id));
        Assert.Equal("An account cannot be placed under itself or under one of its own sub-accounts.", await Move(a, a1.Id));
        // Moving a under b2 would put a at 4 and a1 at 5, so the subtree check refuses with its
        // own message. Moving a1 alone under b3 would put it at 5, and it gets the same depth text
        // as create.
        Assert.Equal("This move would make the account tree deeper than the allowed number of levels.", await Move(a, b2.Id));
        Assert.Equal("The account tree cannot be deeper than the allowed number of levels.", await Move(a1, b3.Id));
        // Keeping the system account's current parent and only renaming it succeeds, so the system
        // guard fires only when the parent changes.
        Assert.True((await Manager.UpdateAsync(system, new UpdateAccountArgs { ParentId = root.Id, EnglishName = "Branches" })).IsSuccess);
    }

    [Fact]
    public async Task Hierarchy_node_update_relocation_and_park()
    {
        var root = await CreateAccountAsync("1");
        var node = await CreateAccountAsync("11", root);
        var leaf = await CreateAccountAsync("111", node);

        // With these arguments node comes out as a root: RootId is its own id, depth 0, Code 20
        // and EnglishName null. leaf is restamped to depth 1 with node as its root.
        var updated = await Manager.UpdateHierarchyNodeAsync(node, "20", null, "Twenty", AccountDefaultTypeEnum.Credit, null);
        Assert.Equal((node.Id, 0, null, "20"), (updated.Value.RootId, updated.Value.Depth, updated.Value.EnglishName, updated.Value.Code));
        Assert.Equal((node.Id, 1), (leaf.RootId, leaf.Depth));

        var system = await CreateSystemAccountAsync("ReceptionistAccount");
        // Unlike UpdateAsync, RelocateAsync moves a system account, which lands under root at
        // depth 1 and is marked not postable. Placing node beneath its own leaf is refused.
        var relocated = await Manager.RelocateAsync(system, "R-1", "ar", "Receptionists", root.Id, isPostable: false);
        Assert.Equal((root.Id, 1, false), (relocated.Value.ParentId, relocated.Value.Depth, relocated.Value.IsPostable));
        Assert.True((await Manager.RelocateAsync(node, "1", "ar", "en", leaf.Id, true)).IsFailed);
        var top = await CreateAccountAsync("T");
        var deep = top;
        foreach (var code in new[] { "T1", "T2", "T3", "T4" })
            deep = await CreateAccountAsync(code, deep);
        var upper = await CreateAccountAsync("U");
        var bottom = await CreateAccountAsync("U2", await CreateAccountAsync("U1", upper));
        // T4 sits at depth 4. Relocating U under it puts U at 5, U1 at 6 and U2 at 7, so bottom
        // reaches a depth that create and UpdateAsync refuse.
        await Manager.RelocateAsync(upper, "U", "ar", "en", deep.Id, true);
        Assert.Equal(7, bottom.Depth);
        // bottom now lies under T, so placing T beneath it would form a cycle.
        Assert.Equal("An account cannot be placed under itself or under one of its own sub-accounts.", Message(await Manager.RelocateAsync(top, "T", "ar", "en", bottom.Id, true)));

        var parkRoot = await CreateSystemAccountAsync("CoaParkAsset");
        // Parking hangs node, a root that holds leaf, under the park root. node goes to depth 1
        // with the park root as both parent and root, and leaf follows to depth 2.
        var parked = await Manager.ParkAsync(parkRoot, node);
        Assert.Equal((parkRoot.Id, parkRoot.Id, 1, 2), (parked.Value.ParentId, parked.Value.RootId, parked.Value.Depth, leaf.Depth));
        var role = await CreateSystemAccountAsync("InsurerReceivable");
        // A system account cannot be parked.
        Assert.Equal("A system account cannot be moved.", Message(await Manager.ParkAsync(parkRoot, role)));
        // A postable Liability account also fails to park under this root.
        Assert.True((await Manager.ParkAsync(parkRoot, await CreateAccountAsync("L", type: AccountTypeEnum.Liability, isPostable: true))).IsFailed);
    }

    [Fact]
    public async Task Balance_update_follows_the_nature_and_publishes_BalanceUpdated()
    {
        var credit = await CreateAccountAsync("C", nature: AccountDefaultTypeEnum.Credit, balance: 100m);
        var debit = await CreateAccountAsync("D", balance: 100m);

        // For the credit-nature account, 100 + 30 credit − 10 debit = 120. For the debit-nature
        // account, 100 + 10.0000051 − 30 = 80.0000051, which is read back as 80.00001, five
        // decimal places.
        await Manager.UpdateBalanceAsync(credit, credit: 30m, debit: 10m);
        await Manager.UpdateBalanceAsync(debit, credit: 30m, debit: 10.0000051m);

        Assert.Equal(120m, (await ReloadAsync<AccountEntity>(credit.Id)).Balance);
        Assert.Equal(80.00001m, (await Manager.GetAccountBalanceAsync(debit.Id)).Value);
        // BalanceUpdated events arrive in call order, each carrying the new balance, which is the
        // rounded one for the debit account.
        var published = Recorder.Events.OfType<BalanceUpdated>().ToList();
        Assert.Equal(new[] { (credit.Id, 120m), (debit.Id, 80.00001m) }, published.Select(e => (e.AccountId, e.Balance)).ToArray());
    }

    [Fact]
    public async Task Delete_refusals_come_in_order_and_a_clean_account_is_soft_deleted()
    {
        var system = await CreateSystemAccountAsync("DiscountAccount");
        // The system account also has a child, yet the system refusal is the one reported. The
        // checks run in the listed order and stop at the first one that fails.
        await CreateAccountAsync("child", system);
        var parent = await CreateAccountAsync("P");
        await CreateAccountAsync("P1", parent);
        var journaled = await CreateAccountAsync("J");
        await Get<IJournalManager>().CreateAsync(Journal(journaled.Id));
        var withBalance = await CreateAccountAsync("B", balance: 1m);
        var categorySub = await CreateAccountAsync("E");
        // E becomes an expense category's sub-account and CB an expense's cash/bank account; these
        // are the two usage links the last refusals check.
        await InsertAsync(ExpenseCategoryEntity.Create(new CreateExpenseCategoryArgs { Id = Guid.NewGuid(), Name = "Power", ExpenseSubAccountId = categorySub.Id }));
        var cashBank = await CreateAccountAsync("CB");
        await InsertAsync(ExpenseEntity.Create(new CreateExpenseArgs { Id = Guid.NewGuid(), CashBankAccountId = cashBank.Id }));
        var clean = await CreateAccountAsync("OK");

        var expected = new (Guid, string)[]
        {
            (Guid.NewGuid(), "Account not found"),
            (system.Id, "A system account cannot be deleted."),
            (parent.Id, "An account that has sub-accounts cannot be deleted."),
            (journaled.Id, "An account that has journal entries cannot be deleted."),
            (withBalance.Id, "An account that has a balance cannot be deleted."),
            (categorySub.Id, "The account is used by an expense category and cannot be deleted."),
            (cashBank.Id, "The account is used by an expense and cannot be deleted."),
        };
        foreach (var (id, text) in expected)
            Assert.Equal(text, Message(await Manager.DeleteAsync(id)));

        // The clean account is deleted with success and is then no longer found by GetAsync.
        Assert.True((await Manager.DeleteAsync(clean.Id)).IsSuccess);
        Assert.True((await Manager.GetAsync(clean.Id)).IsFailed);
    }

    [Fact]
    public async Task Account_balance_of_a_missing_account_throws()
    {
        var account = await CreateAccountAsync("1", balance: 12.345678m);

        // 12.345678 is read back as 12.34568, rounded to five places. A missing id throws
        // EntityNotFoundException here, whereas GetAsync returns a failed result.
        Assert.Equal(12.34568m, (await Manager.GetAccountBalanceAsync(account.Id)).Value);
        await Assert.ThrowsAsync<EntityNotFoundException>(() => Manager.GetAccountBalanceAsync(Guid.NewGuid()));
    }
}
