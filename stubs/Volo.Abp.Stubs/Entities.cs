/*
 * Stand-in for ABP's DDD entity types (Volo.Abp.Ddd.Domain is not served here). Only the members the
 * general ledger calls: entity ids, aggregate roots that collect local events (published by the
 * repository when the entity is saved), creation and full audit fields, soft delete, extra
 * properties and entity version.
 */
namespace Volo.Abp.Domain.Entities
{
    public abstract class Entity<TKey>
    {
        public virtual TKey Id { get; protected set; } = default!;

        protected Entity()
        {
        }

        protected Entity(TKey id)
        {
            Id = id;
        }
    }

    public interface IGeneratesDomainEvents
    {
        IEnumerable<object> GetLocalEvents();

        void ClearLocalEvents();
    }

    public abstract class AggregateRoot<TKey> : Entity<TKey>, IGeneratesDomainEvents, Volo.Abp.Data.IHasExtraProperties
    {
        private readonly List<object> _localEvents = new();

        /// <summary>
        /// A plain Dictionary in this stub; ABP declares ExtraProperties as an
        /// ExtraPropertyDictionary.
        /// </summary>
        public virtual Dictionary<string, object?> ExtraProperties { get; protected set; } = new();

        protected AggregateRoot()
        {
        }

        protected AggregateRoot(TKey id) : base(id)
        {
        }

        protected virtual void AddLocalEvent(object eventData) => _localEvents.Add(eventData);

        /// <summary>
        /// This stub returns the raw local event objects; ABP returns each one as a
        /// DomainEventRecord with an order number, and it also keeps distributed events, which this
        /// stub lacks.
        /// </summary>
        public IEnumerable<object> GetLocalEvents() => _localEvents.ToArray();

        public void ClearLocalEvents() => _localEvents.Clear();
    }

    public class EntityNotFoundException : Exception
    {
        public Type? EntityType { get; }

        public object? Id { get; }

        public EntityNotFoundException(Type entityType, object? id)
            : base($"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
        {
            EntityType = entityType;
            Id = id;
        }
    }
}

namespace Volo.Abp.Domain.Entities.Auditing
{
    public abstract class CreationAuditedAggregateRoot<TKey> : AggregateRoot<TKey>
    {
        public virtual DateTime CreationTime { get; protected set; }

        public virtual Guid? CreatorId { get; protected set; }

        protected CreationAuditedAggregateRoot()
        {
        }

        protected CreationAuditedAggregateRoot(TKey id) : base(id)
        {
        }
    }

    public abstract class FullAuditedAggregateRoot<TKey> : CreationAuditedAggregateRoot<TKey>, ISoftDelete
    {
        public virtual DateTime? LastModificationTime { get; set; }

        public virtual Guid? LastModifierId { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual DateTime? DeletionTime { get; set; }

        public virtual Guid? DeleterId { get; set; }

        protected FullAuditedAggregateRoot()
        {
        }

        protected FullAuditedAggregateRoot(TKey id) : base(id)
        {
        }
    }
}

namespace Volo.Abp.Data
{
    public interface IHasExtraProperties
    {
        Dictionary<string, object?> ExtraProperties { get; }
    }
}

namespace Volo.Abp.Auditing
{
    public interface IHasEntityVersion
    {
        int EntityVersion { get; }
    }
}

namespace Volo.Abp.Domain.Values
{
    /// <summary>A value object: two instances are equal when their atomic values are.</summary>
    public abstract class ValueObject
    {
        protected abstract IEnumerable<object> GetAtomicValues();

        public bool ValueEquals(object? obj)
        {
            if (obj == null || obj.GetType() != GetType())
                return false;

            return GetAtomicValues().SequenceEqual(((ValueObject)obj).GetAtomicValues());
        }
    }
}
