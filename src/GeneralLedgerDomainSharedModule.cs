/*
 * Declares the general ledger domain-shared module: it registers the localization that the
 * managers and the change guard read their failure texts from (GeneralLedgerResource).
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace RenneVel.GeneralLedger;

public class GeneralLedgerDomainSharedModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddLocalization();
    }
}
