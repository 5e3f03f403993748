/*
 * Stand-in for ABP's multi-tenancy, data filter and data seeding abstractions (not served here):
 * the current tenant and the data filter are ambient values that a using scope changes and
 * restores; the repository reads both.
 */
using System.Collections.Concurrent;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }

    public interface ICurrentTenant
    {
        Guid? Id { get; }

        IDisposable Change(Guid? id);
    }

    public class CurrentTenant : ICurrentTenant, ISingletonDependency
    {
        private readonly AsyncLocal<Guid?> _id = new();

        public Guid? Id => _id.Value;

        public IDisposable Change(Guid? id)
        {
            var previous = _id.Value;
            _id.Value = id;
            return new DisposeAction(() => _id.Value = previous);
        }
    }
}

namespace Volo.Abp.Data
{
    public interface IDataFilter
    {
        IDisposable Disable<TFilter>() where TFilter : class;

        bool IsEnabled<TFilter>() where TFilter : class;
    }

    public class DataFilter : IDataFilter, ISingletonDependency
    {
        private readonly ConcurrentDictionary<Type, AsyncLocal<bool>> _disabled = new();

        public IDisposable Disable<TFilter>() where TFilter : class
        {
            var disabled = _disabled.GetOrAdd(typeof(TFilter), _ => new AsyncLocal<bool>());
            var previous = disabled.Value;
            disabled.Value = true;
            return new DisposeAction(() => disabled.Value = previous);
        }

        /// <summary>
        /// A filter type that was never disabled counts as enabled here. ABP's DataFilter takes its
        /// starting state from AbpDataFilterOptions.DefaultStates, which this stub does not read.
        /// </summary>
        public bool IsEnabled<TFilter>() where TFilter : class
            => !(_disabled.TryGetValue(typeof(TFilter), out var disabled) && disabled.Value);
    }

    public class DataSeedContext
    {
        public Guid? TenantId { get; set; }

        public DataSeedContext(Guid? tenantId = null)
        {
            TenantId = tenantId;
        }
    }

    public interface IDataSeedContributor
    {
        Task SeedAsync(DataSeedContext context);
    }
}
