/*
 * Declares the general ledger domain module, which ABP starts after the shared, DDD and
 * domain-shared modules it depends on.
 */
using Melteria.Shared;
using Volo.Abp.Domain;
using Volo.Abp.Modularity;

namespace RenneVel.GeneralLedger;

[DependsOn(
    typeof(sharedDomainModule),
    typeof(AbpDddDomainModule),
    typeof(GeneralLedgerDomainSharedModule)
)]
public class GeneralLedgerDomainModule : AbpModule
{

}
