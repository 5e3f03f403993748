/*
 * Boots the general ledger module with its EF Core module over a SQLite file made for each test,
 * and gives the test one long-lived scope to resolve services from. The test module routes two
 * local event types and the application's logging to a single Recorder singleton, so a test can
 * read which events were published and which warnings were logged. Helpers build accounts and
 * journal lines with fixed defaults, insert entities with immediate save, and reload them through
 * a separate scope. Dispose tears everything down and then deletes the database file.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RenneVel.GeneralLedger.Account;
using RenneVel.GeneralLedger.Args.Account;
using RenneVel.GeneralLedger.EntityFrameworkCore;
using RenneVel.GeneralLedger.Args.Journal;
using RenneVel.GeneralLedger.Journal;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;
using Volo.Abp.Modularity;

namespace RenneVel.GeneralLedger.Tests;

[DependsOn(typeof(GeneralLedgerEntityFrameworkCoreModule))]
public class GeneralLedgerTestModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // The three interface registrations below all resolve this one Recorder instance, so
        // events and log lines collect in the object that tests read through the Recorder
        // property; mapping each interface to the class directly would create separate instances.
        context.Services.AddSingleton<Recorder>();
        context.Services.AddSingleton<ILocalEventHandler<BalanceUpdated>>(sp => sp.GetRequiredService<Recorder>());
        context.Services.AddSingleton<ILocalEventHandler<JournalCreated>>(sp => sp.GetRequiredService<Recorder>());
        // As an ILoggerProvider it joins the logging pipeline, so loggers created through the
        // logging factory also write here.
        context.Services.AddSingleton<ILoggerProvider>(sp => sp.GetRequiredService<Recorder>());
    }
}

/// <summary>Keeps the local events delivered and the warnings logged while a test runs.</summary>
public class Recorder : ILocalEventHandler<BalanceUpdated>, ILocalEventHandler<JournalCreated>, ILoggerProvider, ILogger
{
    public List<object> Events { get; } = new();
    public List<string> Warnings { get; } = new();

    public Task HandleEventAsync(BalanceUpdated eventData) { Events.Add(eventData); return Task.CompletedTask; }
    public Task HandleEventAsync(JournalCreated eventData) { Events.Add(eventData); return Task.CompletedTask; }
    public ILogger CreateLogger(string categoryName) => this;
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    public bool IsEnabled(LogLevel logLevel) => true;
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // IsEnabled accepts every level, but only warnings are formatted and kept; other levels
        // are dropped.
        if (logLevel == LogLevel.Warning) Warnings.Add(formatter(state, exception));
    }
    public void Dispose() { }
}

/// <summary>Starts the module as an application wires it, over a fresh SQLite file.</summary>
public abstract class GeneralLedgerTestBase : IDisposable
{
    /// <summary>
    /// A new GUID per instance gives each test its own database file, since xUnit builds a fresh
    /// class instance for every test.
    /// </summary>
    private readonly string _databasePath = Path.Combine(Path.GetTempPath(), $"gl-test-{Guid.NewGuid():N}.db");
    private readonly IAbpApplicationWithInternalServiceProvider _application;
    private readonly IServiceScope _scope;

    protected GeneralLedgerTestBase(Dictionary<string, string?>? settings = null)
    {
        Environment.SetEnvironmentVariable("Abp__Telemetry__IsEnabled", "false");
        // The caller's settings are copied first and the connection string is set afterwards, so
        // it overrides any connection string the caller passed.
        var values = new Dictionary<string, string?>(settings ?? new())
        {
            ["ConnectionStrings:GeneralLedger"] = $"Data Source={_databasePath}"
        };
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(values).Build();
        // ReplaceConfiguration puts these in-memory values in place of the usual configuration, so
        // the module reads its settings from them.
        _application = AbpApplicationFactory.Create<GeneralLedgerTestModule>(options =>
            options.Services.ReplaceConfiguration(configuration));
        _application.Initialize();
        // The scope is created after Initialize and kept for the whole test, so every Get call
        // resolves scoped services from the same scope.
        _scope = _application.ServiceProvider.CreateScope();
    }

    protected T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    protected Recorder Recorder => Get<Recorder>();

    protected async Task<AccountEntity> CreateAccountAsync(string code, AccountEntity? parent = null,
        AccountTypeEnum type = AccountTypeEnum.Asset, AccountDefaultTypeEnum nature = AccountDefaultTypeEnum.Debit,
        bool isPostable = true, decimal balance = 0m)
    {
        // The code doubles as both names, and each account gets a random currency id; a failed
        // result fails the test with the joined error messages.
        var result = await Get<AccountManager>().CreateAsync(AccountEntity.Create(new CreateAccountArgs
        {
            Id = Guid.NewGuid(), Code = code, ParentId = parent?.Id, ArabicName = code, EnglishName = code,
            AccountType = type, DefaultType = nature, CurrencyId = Guid.NewGuid(), CurrencyName = "EGP",
            CurrencyCode = "EGP", Balance = balance, IsPostable = isPostable
        }));
        Assert.True(result.IsSuccess, string.Join("; ", result.Errors.Select(e => e.Message)));
        return result.Value;
    }

    protected async Task<AccountEntity> CreateSystemAccountAsync(string identifier, AccountEntity? parent = null,
        AccountTypeEnum type = AccountTypeEnum.Asset)
    {
        // Only names, type and currency text are set here; the identifier is applied after
        // creation, and the result is returned without a success check.
        var entity = AccountEntity.Create(new CreateAccountArgs
        {
            Id = Guid.NewGuid(), Code = identifier, ParentId = parent?.Id, ArabicName = identifier,
            EnglishName = identifier, AccountType = type, CurrencyName = "EGP", CurrencyCode = "EGP"
        });
        entity.UpdateIdentifier(identifier);
        return (await Get<AccountManager>().CreateAsync(entity)).Value;
    }

    /// <summary>
    /// The exchange rate is fixed at 1, and the date falls back to a fixed default when none is
    /// given.
    /// </summary>
    protected static JournalEntity Journal(Guid accountId, decimal debit = 0m, decimal credit = 0m, DateTime? date = null)
        => JournalEntity.Create(new CreateJournalArgs
        {
            Id = Guid.NewGuid(), AccountId = accountId, Debit = debit, Credit = credit, ExchangeRate = 1m,
            RequestDate = date ?? new DateTime(2025, 1, 15)
        });

    /// <summary>Reads an entity back through a repository of a new scope, as stored in SQLite.</summary>
    protected async Task<TEntity> ReloadAsync<TEntity>(Guid id) where TEntity : Entity<Guid>
    {
        // A fresh scope keeps this read apart from the test scope's services, and the scope is
        // disposed once the entity is returned.
        using var scope = _application.ServiceProvider.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IRepository<TEntity, Guid>>().GetAsync(id);
    }

    /// <summary>
    /// autoSave writes the row at once, so a later read from another scope can see it.
    /// </summary>
    protected Task<TEntity> InsertAsync<TEntity>(TEntity entity) where TEntity : Entity<Guid>
        => Get<IRepository<TEntity, Guid>>().InsertAsync(entity, autoSave: true);

    public void Dispose()
    {
        _scope.Dispose();
        _application.Shutdown();
        _application.Dispose();
        // Clearing the pools closes pooled connections that may still hold the file open, which
        // could otherwise make the delete fail.
        SqliteConnection.ClearAllPools();
        File.Delete(_databasePath);
    }
}
