/*
 * Seeds a ledger's starting data: the two account-type lookup tables from their enums, one EGP
 * default currency, and 33 parentless root accounts in three groups. The lookups and the currency
 * are written only while their tables are empty, and the account groups skip any identifier
 * already stored, so a repeated run adds only missing root accounts. All three groups go through
 * CreateTypedParentAccountAsync and attach the first currency found, so they depend on the
 * currency step having run first.
 */
using RenneVel.GeneralLedger.Account;
using RenneVel.GeneralLedger.AccountType;
using RenneVel.GeneralLedger.Args.Account;
using RenneVel.GeneralLedger.Args.Currency;
using RenneVel.GeneralLedger.Currency;
using RenneVel.GeneralLedger.EnumEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.DependencyInjection;
using static System.Enum;

namespace RenneVel.GeneralLedger.DataSeed;

public class ledgerDataSeederContributor : IDataSeedContributor, ITransientDependency
{
    private IRepository<AccountDefaultTypeEnumEntity, byte> AccountDefaultTypeEnumRepository;
    private IRepository<AccountTypeEnumEntity, int> AccountTypeEnumRepository;
    private IRepository<CurrencyEntity, Guid> CurrencyRepository;
    private IRepository<AccountEntity, Guid> AccountRepository;

    public ledgerDataSeederContributor(IRepository<AccountDefaultTypeEnumEntity, byte> accountDefaultTypeEnumRepository,
        IRepository<AccountTypeEnumEntity, int> accountTypeEnumRepository,
        IRepository<CurrencyEntity, Guid> currencyRepository, IRepository<AccountEntity, Guid> accountRepository)
    {
        AccountDefaultTypeEnumRepository = accountDefaultTypeEnumRepository;
        AccountTypeEnumRepository = accountTypeEnumRepository;
        CurrencyRepository = currencyRepository;
        AccountRepository = accountRepository;
    }

    public async Task SeedAsync(DataSeedContext context)
    {
        // Order matters: the currency must exist before the three account steps, which each return
        // early when no currency is found.
        await AccountDefaultTypeEnumAsync();

        await AccountTypeEnumAsync();

        await CurrencyAsync(context);

        await ParentAccountIdentifiersAsync();

        await TypedParentAccountIdentifiersAsync();

        await FinanceGoLiveControlRootsAsync();
    }


    private async Task AccountDefaultTypeEnumAsync()
    {
        // The count guard means a table with any rows is left alone, so enum members added later
        // are not inserted by this step.
        if (await AccountDefaultTypeEnumRepository.GetCountAsync() == 0)
        {
            var AccountDefaultTypeEnumEntityList = new List<AccountDefaultTypeEnumEntity>();

            foreach (var i in GetValues(typeof(AccountDefaultTypeEnum)))
            {
                // Unboxing with (byte) works only while AccountDefaultTypeEnum's underlying type
                // is byte; any other underlying type throws InvalidCastException. Each row's Name
                // is the member name, for example "Debit".
                AccountDefaultTypeEnumEntityList.Add(AccountDefaultTypeEnumEntity.Create((byte)i,
                    GetName(typeof(AccountDefaultTypeEnum), i)));
            }

            await AccountDefaultTypeEnumRepository.InsertManyAsync(AccountDefaultTypeEnumEntityList);
        }
    }

    private async Task AccountTypeEnumAsync()
    {
        if (await AccountTypeEnumRepository.GetCountAsync() == 0)
        {
            var AccountTypeEnumEntityList = new List<AccountTypeEnumEntity>();

            foreach (var i in GetValues(typeof(AccountTypeEnum)))
            {
                // Likewise, the (int) unboxing requires AccountTypeEnum to have int as its
                // underlying type.
                AccountTypeEnumEntityList.Add(AccountTypeEnumEntity.Create((int)i,
                    GetName(typeof(AccountTypeEnum), i)));
            }

            await AccountTypeEnumRepository.InsertManyAsync(AccountTypeEnumEntityList);
        }
    }

    private async Task CurrencyAsync(DataSeedContext context)
    {
        // A currency is created only when none exists, with an exchange rate of one, marked active
        // and default, and tagged with the seeding context's tenant.
        if (await CurrencyRepository.GetCountAsync() == 0)
        {
            // autoSave writes the currency at once, so the FirstOrDefaultAsync queries in the
            // following steps can find it.
            await CurrencyRepository.InsertAsync(
                CurrencyEntity.Create(new CreateCurrencyArgs()
                {
                    Code = "EGP",
                    Description = "EGP",
                    EntityVersion = 1,
                    ExchangeRate = decimal.One,
                    Id = Guid.NewGuid(),
                    IsActive =  true,
                    IsDefault = true,
                    Name = "EGP",
                    TenantId = context.TenantId
                }), autoSave: true);
        }
    }

    private async Task ParentAccountIdentifiersAsync()
    {
        // Takes whichever currency the query returns first; with no currency, no accounts of this
        // group are seeded.
        var currency = await CurrencyRepository.FirstOrDefaultAsync();
        if (currency is null)
        {
            return;
        }

        // Each tuple gives the identifier, which also becomes the account code and both names, the
        // account type and the default side.
        var typedRoots = new List<(string identifier, AccountTypeEnum accountType, AccountDefaultTypeEnum defaultType)>
        {
            ("RevenueAccount", AccountTypeEnum.Revenue, AccountDefaultTypeEnum.Debit),
            ("DiscountAccount", AccountTypeEnum.Revenue, AccountDefaultTypeEnum.Credit),
            ("VisaAccount", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("PatientAccount", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("PerformingPhysicianAccount", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("ReferringPhysicianAccount", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("BranchAccount", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("ReceptionistAccount", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit)
        };

        var accounts = new List<AccountEntity>();
        // Existence is checked one identifier at a time against stored accounts, so a partly
        // seeded group gets only its missing roots.
        foreach (var (identifier, accountType, defaultType) in typedRoots)
        {
            var entity = await CreateTypedParentAccountAsync(identifier, accountType, defaultType, currency);
            if (entity is not null)
            {
                accounts.Add(entity);
            }
        }

        // When every root already exists the insert is skipped, which makes a repeated run a no-op
        // for this group.
        if (accounts.Any())
        {
            await AccountRepository.InsertManyAsync(accounts);
        }
    }

    private async Task TypedParentAccountIdentifiersAsync()
    {
        var currency = await CurrencyRepository.FirstOrDefaultAsync();
        if (currency is null)
        {
            return;
        }

        // The second group adds three roots: cash and bank as an asset, capital as equity and
        // expense as an expense.
        var typedRoots = new List<(string identifier, AccountTypeEnum accountType, AccountDefaultTypeEnum defaultType)>
        {
            ("CashBankAccount", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("CapitalAccount", AccountTypeEnum.Equity, AccountDefaultTypeEnum.Debit),
            ("ExpenseAccount", AccountTypeEnum.Expense, AccountDefaultTypeEnum.Credit)
        };

        var accounts = new List<AccountEntity>();
        foreach (var (identifier, accountType, defaultType) in typedRoots)
        {
            var entity = await CreateTypedParentAccountAsync(identifier, accountType, defaultType, currency);
            if (entity is not null)
            {
                accounts.Add(entity);
            }
        }

        if (accounts.Any())
        {
            await AccountRepository.InsertManyAsync(accounts);
        }
    }

    private async Task FinanceGoLiveControlRootsAsync()
    {
        var currency = await CurrencyRepository.FirstOrDefaultAsync();
        if (currency is null)
        {
            return;
        }

        // The third group holds 22 roots covering receivables, VAT, liabilities, equity, fixed
        // assets, inventory and expense accounts.
        var typedRoots = new List<(string identifier, AccountTypeEnum accountType, AccountDefaultTypeEnum defaultType)>
        {
            ("InsurerReceivable", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("CardAcquirerReceivable", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("VatOutputPayable", AccountTypeEnum.Liability, AccountDefaultTypeEnum.Debit),
            ("VatInputRecoverable", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("VatSettlement", AccountTypeEnum.Liability, AccountDefaultTypeEnum.Debit),
            ("UnearnedRevenue", AccountTypeEnum.Liability, AccountDefaultTypeEnum.Debit),
            ("PatientBalanceLiability", AccountTypeEnum.Liability, AccountDefaultTypeEnum.Debit),
            ("RetainedEarnings", AccountTypeEnum.Equity, AccountDefaultTypeEnum.Debit),
            ("OpeningBalanceEquity", AccountTypeEnum.Equity, AccountDefaultTypeEnum.Debit),
            ("FixedAssets", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("AccumulatedDepreciation", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Debit),
            ("AssetDisposalGainLoss", AccountTypeEnum.Revenue, AccountDefaultTypeEnum.Debit),
            ("TradePayables", AccountTypeEnum.Liability, AccountDefaultTypeEnum.Debit),
            ("InventoryAsset", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("Cogs", AccountTypeEnum.Expense, AccountDefaultTypeEnum.Credit),
            ("AcquirerFeeExpense", AccountTypeEnum.Expense, AccountDefaultTypeEnum.Credit),
            ("UnclassifiedReceivableSuspense", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Credit),
            ("ContractualAdjustment", AccountTypeEnum.Revenue, AccountDefaultTypeEnum.Credit),
            ("BadDebtExpense", AccountTypeEnum.Expense, AccountDefaultTypeEnum.Credit),
            ("AllowanceForDoubtfulClaims", AccountTypeEnum.Asset, AccountDefaultTypeEnum.Debit),
            ("CashOverShort", AccountTypeEnum.Expense, AccountDefaultTypeEnum.Credit),
            ("WalletCashOutFee", AccountTypeEnum.Expense, AccountDefaultTypeEnum.Credit)
        };

        var accounts = new List<AccountEntity>();
        foreach (var (identifier, accountType, defaultType) in typedRoots)
        {
            var entity = await CreateTypedParentAccountAsync(identifier, accountType, defaultType, currency);
            if (entity is not null)
            {
                accounts.Add(entity);
            }
        }

        if (accounts.Any())
        {
            await AccountRepository.InsertManyAsync(accounts);
        }
    }

    /// <summary>
    /// Returns null when an account with the identifier already exists, which callers treat as
    /// "skip"; otherwise it returns an account not yet inserted.
    /// </summary>
    private async Task<AccountEntity?> CreateTypedParentAccountAsync(
        string identifier,
        AccountTypeEnum accountType,
        AccountDefaultTypeEnum defaultType,
        CurrencyEntity currency)
    {
        // The match is on Identifier, not Code, so a stored account whose code was edited still
        // counts as present.
        var exists = await AccountRepository.AnyAsync(x => x.Identifier == identifier);
        if (exists)
        {
            return null;
        }

        // Roots have no parent and a zero balance and copy the currency's code, id and name; for
        // "CapitalAccount", Code, ArabicName and EnglishName are all "CapitalAccount".
        var account = AccountEntity.Create(new CreateAccountByIdentifierArgs
        {
            Id = Guid.NewGuid(),
            Code = identifier,
            ParentId = null,
            ArabicName = identifier,
            EnglishName = identifier,
            DefaultType = defaultType,
            AccountType = accountType,
            Balance = decimal.Zero,
            CurrencyCode = currency.Code,
            CurrencyId = currency.Id,
            CurrencyName = currency.Name
        });
        // Identifier is set here, the property the existence check compares on later runs.
        account.UpdateIdentifier(identifier);
        return account;
    }
}
