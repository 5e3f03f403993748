/*
 * Exercises the journal and ledger managers against the SQLite-backed test module. The journal
 * tests create lines on postable and group accounts, then check stored rounding, the published
 * JournalCreated event, refusal messages, status changes and filtering by account and date. The
 * ledger tests insert entries directly through the repository and check get and filtering by
 * parent account, sub-account and date range.
 */
using RenneVel.GeneralLedger.Args.Journal;
using RenneVel.GeneralLedger.Args.Ledger;
using RenneVel.GeneralLedger.Journal;
using RenneVel.GeneralLedger.Ledger;
using Volo.Abp;

namespace RenneVel.GeneralLedger.Tests;

public class JournalLedgerTests : GeneralLedgerTestBase
{
    private IJournalManager Journals => Get<IJournalManager>();

    [Fact]
    public async Task Create_posts_to_a_leaf_publishes_JournalCreated_and_refuses_a_group_account()
    {
        var group = await CreateAccountAsync("1100", isPostable: false);
        var leaf = await CreateAccountAsync("1101", group);

        // Six decimal places go in, and the reload below expects 12.34568, so the stored debit is
        // expected to be rounded to five places.
        var created = await Journals.CreateAsync(Journal(leaf.Id, debit: 12.345678m));
        // The group account was created with isPostable false, so this call is expected to fail
        // with a message that names its code.
        var refused = await Journals.CreateAsync(Journal(group.Id, debit: 5m));

        Assert.Equal(12.34568m, (await ReloadAsync<JournalEntity>(created.Value.Id)).Debit);
        var published = Assert.IsType<JournalCreated>(Assert.Single(Recorder.Events.OfType<JournalCreated>()));
        Assert.Equal(leaf.Id, published.AccountId);
        Assert.Equal("Account 1100 is a group account and takes no postings.", Assert.Single(refused.Errors).Message);
    }

    [Fact]
    public void Party_type_without_party_id_is_refused()
    {
        var error = Assert.Throws<BusinessException>(() => JournalEntity.Create(new CreateJournalArgs
        {
            Id = Guid.NewGuid(), AccountId = Guid.NewGuid(), PartyType = JournalPartyType.Patient
        }));
        Assert.Equal("GeneralLedger:JournalPartyTypePartyIdMismatch", error.Code);
    }

    [Fact]
    public async Task Create_list_get_change_status_and_filter_by_accounts_and_dates()
    {
        var group = await CreateAccountAsync("2000", isPostable: false);
        var first = await CreateAccountAsync("2001", group);
        var second = await CreateAccountAsync("2002", group);

        var lines = (await Journals.CreateListAsync(new()
        {
            Journal(first.Id, debit: 10m, date: new DateTime(2025, 1, 10)),
            Journal(group.Id, debit: 10m),
            Journal(second.Id, credit: 10m, date: new DateTime(2025, 2, 10))
        })).Value;
        // The group line is refused inside the batch; the test expects a null in its slot while
        // the other two lines are still created.
        Assert.Null(lines[1]);

        await Journals.ChangeStatusAsync(lines[0].Id, JournalStatusEnum.Posted);
        Assert.Equal(JournalStatusEnum.Posted, (await ReloadAsync<JournalEntity>(lines[0].Id)).Status);
        Assert.Equal(first.Id, (await Journals.GetAsync(lines[0].Id)).Value.AccountId);

        var byAccount = (await Journals.CreateFilteredQuery(new JournalCreateFilteredQueryArgs { AccountIds = new() { second.Id } })).Value;
        Assert.Equal(lines[2].Id, Assert.Single(byAccount).Id);
        // Only the first line's date falls inside this one-month range, because the second is
        // dated a month later and the refused group line was never stored.
        var byDates = (await Journals.CreateFilteredQuery(new JournalCreateFilteredQueryArgs
        {
            StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 1, 31)
        })).Value;
        Assert.Equal(lines[0].Id, Assert.Single(byDates).Id);
        // Two lines were stored, and an empty GUID in the account list is expected to return both,
        // so it acts as no account filter.
        Assert.Equal(2, (await Journals.CreateFilteredQuery(new JournalCreateFilteredQueryArgs { AccountIds = new() { Guid.Empty } })).Value.Count());
    }

    [Fact]
    public async Task Ledger_get_and_filter_by_parent_accounts_sub_accounts_and_dates()
    {
        var parent = Guid.NewGuid();
        var january = await InsertAsync(Ledger(parent, Guid.NewGuid(), new DateTime(2025, 1, 5)));
        var march = await InsertAsync(Ledger(parent, Guid.NewGuid(), new DateTime(2025, 3, 5)));
        // This entry has no parent, so the parent filter leaves it out while the date-only filter
        // below still counts it.
        await InsertAsync(Ledger(null, Guid.NewGuid(), new DateTime(2025, 1, 5)));
        var ledger = Get<ILedgerManager>();

        // The entry was built with a debit balance of 1.234567 and is expected to read back as
        // 1.23457, rounded to five places.
        Assert.Equal(1.23457m, (await ledger.GetAsync(january.Id)).Value.DebitBalance);
        Assert.Equal(2, (await ledger.CreateFilteredQuery(new LedgerCreateFilteredQueryArgs { AccountIds = new[] { parent } })).Value.Count());
        Assert.Equal(march.Id, Assert.Single((await ledger.CreateFilteredQuery(new LedgerCreateFilteredQueryArgs
        {
            SubAccountIds = new[] { march.Account.AccountId }
        })).Value).Id);
        // This counts the two entries that share the earlier date, the parentless one included;
        // the later entry lies past the end date.
        Assert.Equal(2, (await ledger.CreateFilteredQuery(new LedgerCreateFilteredQueryArgs { EndDate = new DateTime(2025, 1, 31) })).Value.Count());
        Assert.Equal(march.Id, Assert.Single((await ledger.CreateFilteredQuery(new LedgerCreateFilteredQueryArgs
        {
            AccountIds = new[] { parent }, StartDate = new DateTime(2025, 2, 1), EndDate = new DateTime(2025, 12, 31)
        })).Value).Id);
    }

    /// <summary>
    /// Builds a ledger entry whose account and journal share accountId, with fixed codes and
    /// currency and a six-place debit balance.
    /// </summary>
    private static LedgerEntity Ledger(Guid? parentId, Guid accountId, DateTime date) => LedgerEntity.Create(new CreateLedgerArgs
    {
        Id = Guid.NewGuid(), Code = "L", DebitBalance = 1.234567m,
        Account = new CreateLedgerAccountArgs { AccountId = accountId, ParentId = parentId, Code = "A", ArabicName = "A", EnglishName = "A", Currency = "EGP" },
        Journal = new CreateLedgerJournalArgs { JournalId = Guid.NewGuid(), AccountId = accountId, RequestDate = date, Debit = 1m }
    });
}
