// The README's short example: loads the module over a SQLite file, seeds a tenant, creates accounts
// under a seeded root, posts a journal line and prints the results.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RenneVel.GeneralLedger;
using RenneVel.GeneralLedger.Account;
using RenneVel.GeneralLedger.Args.Account;
using RenneVel.GeneralLedger.Args.Journal;
using RenneVel.GeneralLedger.DataSeed;
using RenneVel.GeneralLedger.EntityFrameworkCore;
using RenneVel.GeneralLedger.Journal;
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.MultiTenancy;

var databasePath = Path.Combine(Path.GetTempPath(), "general-ledger-example.db");
// Each run starts from an empty file: File.Delete does not throw when the file is absent, and
// EnsureCreated would leave an existing database and its old rows as they are.
File.Delete(databasePath);
// The key must match the connection-string name that the EF Core module reads.
var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
{
    ["ConnectionStrings:GeneralLedger"] = $"Data Source={databasePath}"
}).Build();

using var application = AbpApplicationFactory.Create<GeneralLedgerEntityFrameworkCoreModule>(options =>
    options.Services.ReplaceConfiguration(configuration));
// Initialization creates the schema, so it must come before any call that reaches the database.
application.Initialize();
// The DbContext is scoped, so the managers resolved here share one context.
using var scope = application.ServiceProvider.CreateScope();
var services = scope.ServiceProvider;

var tenantId = Guid.NewGuid();
// The tenant is current only inside this block; disposing the handle restores the previous one.
using (services.GetRequiredService<ICurrentTenant>().Change(tenantId))
{
    // Seeding must come first, since the CashBankAccount root looked up below is one of the seeded
    // accounts.
    await services.GetRequiredService<ledgerDataSeederContributor>().SeedAsync(new DataSeedContext(tenantId));

    var accounts = services.GetRequiredService<AccountManager>();
    var journals = services.GetRequiredService<IJournalManager>();
    var root = (await accounts.GetByIdentifierAsync("CashBankAccount")).Value;

    var banks = await CreateAccountAsync("1100", "Banks", root, isPostable: false);
    var bank = await CreateAccountAsync("1101", "National Bank", banks, isPostable: true);
    Console.WriteLine($"Account: {bank.Code} {bank.EnglishName}, parent {banks.Code}, root {root.Code}, depth {bank.Depth}");

    // Credit stays at its default of zero, so this line is a 2500 debit at rate 1.
    var posted = await journals.CreateAsync(Line(bank.Id, debit: 2500m));
    Console.WriteLine($"Journal: {posted.Value.Id} account {bank.Code} debit {posted.Value.Debit} credit {posted.Value.Credit} on {posted.Value.RequestDate:yyyy-MM-dd}");

    // The group is not postable, so this call is expected to fail; Single throws unless exactly
    // one error comes back.
    var refused = await journals.CreateAsync(Line(banks.Id, debit: 100m));
    Console.WriteLine($"Posting to group account {banks.Code} refused: {refused.Errors.Single().Message}");

    // Each child takes its parent's account type and currency.
    async Task<AccountEntity> CreateAccountAsync(string code, string name, AccountEntity parent, bool isPostable)
        => (await accounts.CreateAsync(AccountEntity.Create(new CreateAccountArgs
        {
            Id = Guid.NewGuid(), Code = code, ParentId = parent.Id, ArabicName = name, EnglishName = name,
            AccountType = parent.AccountType, DefaultType = AccountDefaultTypeEnum.Debit,
            CurrencyId = parent.Currency.CurrencyId, CurrencyName = parent.Currency.CurrencyName, CurrencyCode = parent.Currency.CurrencyCode,
            IsPostable = isPostable
        }))).Value;
}

application.Shutdown();

static JournalEntity Line(Guid accountId, decimal debit) => JournalEntity.Create(new CreateJournalArgs
{
    Id = Guid.NewGuid(), AccountId = accountId, Debit = debit, ExchangeRate = 1m, RequestDate = new DateTime(2025, 1, 15)
});
