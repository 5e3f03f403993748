/*
 * Covers lookup data: account types with duplicate-name refusal and name filtering, charts of
 * accounts with ordered account id lists, the data seeder run twice for one tenant, and currency
 * updates read back from SQLite.
 */
using RenneVel.GeneralLedger.Account;
using RenneVel.GeneralLedger.AccountType;
using RenneVel.GeneralLedger.Args.Currency;
using RenneVel.GeneralLedger.ChartOfAccount;
using RenneVel.GeneralLedger.Currency;
using RenneVel.GeneralLedger.DataSeed;
using RenneVel.GeneralLedger.EnumEntity;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Tests;

public class LookupTests : GeneralLedgerTestBase
{
    [Fact]
    public async Task Account_types_create_refuse_a_duplicate_filter_get_and_delete()
    {
        var manager = Get<IAccountTypeManager>();
        await manager.CreateAsync(AccountTypeEnumEntity.Create(1, "Fixed Assets"));
        await manager.CreateAsync(AccountTypeEnumEntity.Create(2, "Liabilities"));

        // A new numeric id paired with an existing name is refused, with a message that quotes the
        // name.
        var duplicate = await manager.CreateAsync(AccountTypeEnumEntity.Create(3, "Fixed Assets"));

        Assert.Equal("Account Type with name 'Fixed Assets' already exists.", Assert.Single(duplicate.Errors).Message);
        // The padded text " Asset " matches only "Fixed Assets", so the filter is expected to trim
        // its input and match part of a name.
        Assert.Equal("Fixed Assets", Assert.Single((await manager.CreateFilteredQuery(" Asset ")).Value).Name);
        Assert.Equal(2, (await manager.CreateFilteredQuery()).Value.Count());
        Assert.Equal("Liabilities", (await manager.GetAsync(2)).Value.Name);
        await manager.DeleteAsync(2);
        // After deletion, GetAsync is expected to throw rather than return a failed result.
        await Assert.ThrowsAsync<EntityNotFoundException>(() => manager.GetAsync(2));
    }

    [Fact]
    public async Task Charts_of_accounts_create_get_list_update_and_delete()
    {
        var manager = Get<IChartOfAccountManager>();
        var first = Guid.NewGuid();
        var second = Guid.NewGuid();
        var chart = (await manager.CreateAsync(ChartOfAccountEntity.Create(Guid.NewGuid(), new() { first }))).Value;

        // The new list puts second before first, and the reload expects that order to be kept in
        // storage.
        await manager.UpdateAsync(chart, new() { second, first });

        Assert.Equal(new[] { second, first }, (await ReloadAsync<ChartOfAccountEntity>(chart.Id)).AccountIds);
        Assert.Single((await manager.CreateFilteredQuery()).Value);
        Assert.Equal(2, (await manager.GetAsync(chart.Id)).Value.AccountIds.Count);
        await manager.DeleteAsync(chart.Id);
        Assert.Empty((await manager.CreateFilteredQuery()).Value);
    }

    [Fact]
    public async Task Seeder_adds_lookups_currency_and_root_accounts_for_the_tenant_once()
    {
        var tenantId = Guid.NewGuid();
        var accounts = Get<IRepository<AccountEntity, Guid>>();
        using (Get<ICurrentTenant>().Change(tenantId))
        {
            await Get<ledgerDataSeederContributor>().SeedAsync(new DataSeedContext(tenantId));
            // Running the seeder twice checks that the second run adds nothing; the single
            // currency and the count of 33 accounts below hold only if it does.
            await Get<ledgerDataSeederContributor>().SeedAsync(new DataSeedContext(tenantId));

            var currency = Assert.Single(await Get<IRepository<CurrencyEntity, Guid>>().GetQueryableAsync());
            Assert.Equal(("EGP", true, tenantId), (currency.Code, currency.IsDefault, currency.TenantId));
            Assert.Equal(33, await accounts.GetCountAsync());
            // The test expects a root account with the identifier CashBankAccount among the seeded
            // accounts.
            Assert.True(await accounts.AnyAsync(a => a.Identifier == "CashBankAccount" && a.ParentId == null));
        }
        // These counts are read outside the tenant change: the two lookup tables are expected to
        // show 2 and 5 rows while accounts count 0, so the seeded accounts belong to the tenant
        // and the lookups are visible without it.
        Assert.Equal(2, await Get<IRepository<AccountDefaultTypeEnumEntity, byte>>().GetCountAsync());
        Assert.Equal(5, await Get<IRepository<AccountTypeEnumEntity, int>>().GetCountAsync());
        Assert.Equal(0, await accounts.GetCountAsync());
    }

    [Fact]
    public async Task Currency_create_and_update_are_persisted()
    {
        var currency = await InsertAsync(CurrencyEntity.Create(new CreateCurrencyArgs
        {
            Id = Guid.NewGuid(), Code = "USD", Name = "Dollar", ExchangeRate = 48.5m, Description = "US", IsActive = true
        }));

        // The update args set no IsActive value, and the stored record is expected to read false
        // for it after this update.
        currency.Update(new UpdateCurrencyArgs { Code = "USD", Name = "US Dollar", ExchangeRate = 50m, Description = "US", EntityVersion = 2 });
        await Get<IRepository<CurrencyEntity, Guid>>().UpdateAsync(currency, autoSave: true);

        var stored = await ReloadAsync<CurrencyEntity>(currency.Id);
        Assert.Equal(("US Dollar", 50m, false, 2), (stored.Name, stored.ExchangeRate, stored.IsActive, stored.EntityVersion));
    }
}
