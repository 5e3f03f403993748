/*
 * Stores the general ledger in SQLite through EF Core: registers GeneralLedgerDbContext from the
 * connection string named GeneralLedgeDbProperties.ConnectionStringName, a repository for every
 * entity, and creates the schema when the application starts.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;

namespace RenneVel.GeneralLedger.EntityFrameworkCore;

[DependsOn(typeof(GeneralLedgerDomainModule))]
public class GeneralLedgerEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var connectionString = context.Services.GetConfiguration()
            .GetConnectionString(GeneralLedgeDbProperties.ConnectionStringName);

        context.Services.AddDbContext<GeneralLedgerDbContext>(options => options.UseSqlite(connectionString));
        context.Services.AddScoped<DbContext>(provider => provider.GetRequiredService<GeneralLedgerDbContext>());
        context.Services.AddTransient(typeof(IRepository<,>), typeof(EfCoreRepository<,>));
    }

    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        using var scope = context.ServiceProvider.CreateScope();
        scope.ServiceProvider.GetRequiredService<GeneralLedgerDbContext>().Database.EnsureCreated();
    }
}
