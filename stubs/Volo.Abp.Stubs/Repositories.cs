/*
 * Stand-in for ABP's repositories and their EF Core implementation (Volo.Abp.Ddd.Domain and
 * Volo.Abp.EntityFrameworkCore are not served here). EfCoreRepository hands on to the DbContext that
 * the application registers as DbContext. There is no unit of work: every write is saved at once,
 * whatever autoSave says. Reads hide soft-deleted rows unless IDataFilter.Disable<ISoftDelete>() is
 * in force, and IMultiTenant rows of other tenants. A save stamps the audit times and the current
 * tenant, turns the delete of an ISoftDelete entity into a mark, and then publishes the local
 * events that the saved aggregates collected.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.EventBus.Local;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey> where TEntity : Entity<TKey>
    {
        Task<TEntity> GetAsync(TKey id, bool includeDetails = true);

        Task<TEntity?> FindAsync(TKey id, bool includeDetails = true);

        Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>>? predicate = null);

        Task<bool> AnyAsync(Expression<Func<TEntity, bool>> predicate);

        Task<long> GetCountAsync();

        Task<IQueryable<TEntity>> GetQueryableAsync();

        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false);

        Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false);

        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false);

        Task DeleteAsync(TKey id, bool autoSave = false);
    }

    public class EfCoreRepository<TEntity, TKey> : IRepository<TEntity, TKey> where TEntity : Entity<TKey>
    {
        private readonly DbContext _dbContext;
        private readonly ICurrentTenant _currentTenant;
        private readonly IDataFilter _dataFilter;
        private readonly ILocalEventBus _localEventBus;

        public EfCoreRepository(DbContext dbContext, ICurrentTenant currentTenant, IDataFilter dataFilter, ILocalEventBus localEventBus)
        {
            _dbContext = dbContext;
            _currentTenant = currentTenant;
            _dataFilter = dataFilter;
            _localEventBus = localEventBus;
        }

        public async Task<TEntity> GetAsync(TKey id, bool includeDetails = true)
            => await FindAsync(id, includeDetails) ?? throw new EntityNotFoundException(typeof(TEntity), id);

        /// <summary>
        /// includeDetails is ignored in this stub, and the plain filtered set is queried. ABP's
        /// repository starts from its WithDetails query when the flag is true.
        /// </summary>
        public async Task<TEntity?> FindAsync(TKey id, bool includeDetails = true)
        {
            var entity = Expression.Parameter(typeof(TEntity), "e");
            var hasId = Expression.Lambda<Func<TEntity, bool>>(
                Expression.Equal(Expression.Property(entity, nameof(Entity<TKey>.Id)), Expression.Constant(id, typeof(TKey))),
                entity);
            return await (await GetQueryableAsync()).FirstOrDefaultAsync(hasId);
        }

        public async Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>>? predicate = null)
        {
            var query = await GetQueryableAsync();
            return predicate == null ? await query.FirstOrDefaultAsync() : await query.FirstOrDefaultAsync(predicate);
        }

        public async Task<bool> AnyAsync(Expression<Func<TEntity, bool>> predicate)
            => await (await GetQueryableAsync()).AnyAsync(predicate);

        public async Task<long> GetCountAsync()
            => await (await GetQueryableAsync()).LongCountAsync();

        public Task<IQueryable<TEntity>> GetQueryableAsync()
        {
            IQueryable<TEntity> query = _dbContext.Set<TEntity>();
            if (typeof(ISoftDelete).IsAssignableFrom(typeof(TEntity)) && _dataFilter.IsEnabled<ISoftDelete>())
                query = query.Where(e => !EF.Property<bool>(e, nameof(ISoftDelete.IsDeleted)));

            if (typeof(IMultiTenant).IsAssignableFrom(typeof(TEntity)) && _dataFilter.IsEnabled<IMultiTenant>())
            {
                var tenantId = _currentTenant.Id;
                query = query.Where(e => EF.Property<Guid?>(e, nameof(IMultiTenant.TenantId)) == tenantId);
            }

            return Task.FromResult(query);
        }

        /// <summary>
        /// The entity goes to the DbContext with whatever Id it already has. ABP's EfCoreRepository
        /// first gives an entity with an empty Guid key a new one from its GUID generator.
        /// </summary>
        public async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false)
        {
            await _dbContext.Set<TEntity>().AddAsync(entity);
            await SaveChangesAsync();
            return entity;
        }

        public async Task InsertManyAsync(IEnumerable<TEntity> entities, bool autoSave = false)
        {
            await _dbContext.Set<TEntity>().AddRangeAsync(entities);
            await SaveChangesAsync();
        }

        public async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false)
        {
            if (_dbContext.Entry(entity).State == EntityState.Detached)
                _dbContext.Update(entity);
            await SaveChangesAsync();
            return entity;
        }

        public async Task DeleteAsync(TKey id, bool autoSave = false)
        {
            var entity = await FindAsync(id);
            if (entity == null)
                return;

            if (entity is ISoftDelete)
            {
                var entry = _dbContext.Entry(entity);
                entry.Property(nameof(ISoftDelete.IsDeleted)).CurrentValue = true;
                entry.Property("DeletionTime").CurrentValue = DateTime.UtcNow;
            }
            else
            {
                _dbContext.Remove(entity);
            }

            await SaveChangesAsync();
        }

        private async Task SaveChangesAsync()
        {
            _dbContext.ChangeTracker.DetectChanges();
            var events = new List<object>();
            foreach (var entry in _dbContext.ChangeTracker.Entries().ToList())
            {
                if (entry.State == EntityState.Added)
                {
                    SetIfPresent(entry, "CreationTime", DateTime.UtcNow, onlyWhenDefault: true);
                    if (_currentTenant.Id.HasValue)
                        SetIfPresent(entry, nameof(IMultiTenant.TenantId), _currentTenant.Id, onlyWhenDefault: true);
                }
                else if (entry.State == EntityState.Modified)
                {
                    SetIfPresent(entry, "LastModificationTime", DateTime.UtcNow, onlyWhenDefault: false);
                }

                if (entry.Entity is IGeneratesDomainEvents aggregate)
                {
                    events.AddRange(aggregate.GetLocalEvents());
                    aggregate.ClearLocalEvents();
                }
            }

            await _dbContext.SaveChangesAsync();

            foreach (var eventData in events)
                await _localEventBus.PublishAsync(eventData.GetType(), eventData);
        }

        private static void SetIfPresent(Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry entry, string name, object? value, bool onlyWhenDefault)
        {
            var property = entry.Metadata.FindProperty(name);
            if (property == null)
                return;

            var current = entry.Property(name).CurrentValue;
            if (onlyWhenDefault && current != null && !Equals(current, default(DateTime)))
                return;

            entry.Property(name).CurrentValue = value;
        }
    }
}
