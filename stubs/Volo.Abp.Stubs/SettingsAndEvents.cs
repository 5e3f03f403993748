/*
 * Stand-in for ABP's settings and local event bus (not served here). A setting's value comes from
 * configuration ("Settings:{name}"), else from the default of its definition; definitions come
 * from the SettingDefinitionProvider classes in the container. The local event bus hands each
 * event at once to the ILocalEventHandler<T> services registered for its type.
 */
using System.Reflection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Settings
{
    public class SettingDefinition
    {
        public string Name { get; }

        public string? DefaultValue { get; set; }

        public SettingDefinition(string name, string? defaultValue = null)
        {
            Name = name;
            DefaultValue = defaultValue;
        }
    }

    public interface ISettingDefinitionContext
    {
        void Add(params SettingDefinition[] definitions);
    }

    public interface ISettingDefinitionProvider
    {
        void Define(ISettingDefinitionContext context);
    }

    public abstract class SettingDefinitionProvider : ISettingDefinitionProvider, ITransientDependency
    {
        public abstract void Define(ISettingDefinitionContext context);
    }

    public interface ISettingProvider
    {
        Task<string?> GetOrNullAsync(string name);
    }

    public class SettingProvider : ISettingProvider, ISettingDefinitionContext, ITransientDependency
    {
        private readonly Dictionary<string, SettingDefinition> _definitions = new();
        private readonly IConfiguration? _configuration;

        public SettingProvider(IEnumerable<ISettingDefinitionProvider> definitionProviders, IConfiguration? configuration = null)
        {
            _configuration = configuration;
            foreach (var definitionProvider in definitionProviders)
                definitionProvider.Define(this);
        }

        public void Add(params SettingDefinition[] definitions)
        {
            foreach (var definition in definitions)
                _definitions[definition.Name] = definition;
        }

        /// <summary>
        /// A name with no definition gives the configured value or null here. ABP's SettingProvider
        /// throws for a setting that is not defined.
        /// </summary>
        public Task<string?> GetOrNullAsync(string name)
        {
            var value = _configuration?["Settings:" + name];
            if (value == null && _definitions.TryGetValue(name, out var definition))
                value = definition.DefaultValue;
            return Task.FromResult(value);
        }
    }
}

namespace Volo.Abp.EventBus
{
    public interface ILocalEventHandler<in TEvent>
    {
        Task HandleEventAsync(TEvent eventData);
    }
}

namespace Volo.Abp.EventBus.Local
{
    public interface ILocalEventBus
    {
        Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true) where TEvent : class;

        Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true);
    }

    /// <summary>There is no unit of work here, so every event is delivered when it is published.</summary>
    public class LocalEventBus : ILocalEventBus, ITransientDependency
    {
        private readonly IServiceProvider _serviceProvider;

        public LocalEventBus(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true) where TEvent : class
            => PublishAsync(typeof(TEvent), eventData, onUnitOfWorkComplete);

        public async Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true)
        {
            var handlerType = typeof(EventBus.ILocalEventHandler<>).MakeGenericType(eventType);
            var handle = handlerType.GetMethod(nameof(EventBus.ILocalEventHandler<object>.HandleEventAsync))!;
            foreach (var handler in _serviceProvider.GetServices(handlerType))
            {
                try
                {
                    await (Task)handle.Invoke(handler, new[] { eventData })!;
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    throw ex.InnerException;
                }
            }
        }
    }
}
