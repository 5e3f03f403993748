/*
 * Stand-in for ABP's domain-service types and its DDD domain module (not served here). Without a
 * container that injects properties, the module re-registers every DomainService so that it is
 * created with its LazyServiceProvider set.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Domain.Services
{
    public interface IDomainService : ITransientDependency
    {
    }

    public abstract class DomainService : IDomainService
    {
        public IAbpLazyServiceProvider LazyServiceProvider { get; set; } = default!;

        protected ILogger Logger => LazyServiceProvider.LazyGetService<ILoggerFactory>()?.CreateLogger(GetType().FullName!)
            ?? NullLogger.Instance;
    }
}

namespace Volo.Abp.Domain
{
    using Volo.Abp.Domain.Services;

    public class AbpDddDomainModule : AbpModule
    {
        public override void PostConfigureServices(ServiceConfigurationContext context)
        {
            var services = context.Services;
            for (var i = 0; i < services.Count; i++)
            {
                var descriptor = services[i];
                var type = descriptor.ImplementationType;
                if (type == null || !typeof(DomainService).IsAssignableFrom(type))
                    continue;

                services[i] = new ServiceDescriptor(descriptor.ServiceType, provider =>
                {
                    var service = (DomainService)ActivatorUtilities.CreateInstance(provider, type);
                    service.LazyServiceProvider = provider.GetRequiredService<IAbpLazyServiceProvider>();
                    return service;
                }, descriptor.Lifetime);
            }
        }
    }
}
