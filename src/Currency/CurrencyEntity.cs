/*
 * Holds a tenant's currency: its code, name, exchange rate, description, and active and default
 * flags. Create builds a new instance through the private id constructor, so the caller supplies
 * the id. Update overwrites every mutable field except Id and TenantId, and returns the same
 * instance so calls can be chained. EntityVersion is copied from the args on both paths.
 */
using RenneVel.GeneralLedger.Args.Currency;
using System;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Currency;

public class CurrencyEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; internal set; }
    public string Code { get; internal set; }
    public string Name { get; internal set; }
    /// <summary>
    /// Exchange rate relative to the functional currency.
    /// </summary>
    public decimal ExchangeRate { get; internal set; }
    public string Description { get; internal set; }
    public bool IsActive { get; internal set; }
    public bool IsDefault { get; internal set; }


    public int EntityVersion { get; internal set; }

    /// <summary>
    /// This public parameterless constructor leaves every property at its default, so Create is the
    /// only shown path that sets the id and the fields.
    /// </summary>
    public CurrencyEntity()
    { }

    private CurrencyEntity(Guid id) : base(id)
    { }

    public static CurrencyEntity Create(CreateCurrencyArgs args)
    {
        return new CurrencyEntity(args.Id)
        {
            TenantId = args.TenantId,
            Code = args.Code,
            Name = args.Name,
            ExchangeRate = args.ExchangeRate,
            Description = args.Description,
            IsDefault = args.IsDefault,
            IsActive = args.IsActive,
            EntityVersion = args.EntityVersion
        };
    }

    /// <summary>
    /// The tenant cannot be changed after creation, because Update never touches TenantId.
    /// </summary>
    public CurrencyEntity Update(UpdateCurrencyArgs args)
    {
        Code = args.Code;
        Name = args.Name;
        ExchangeRate = args.ExchangeRate;
        Description = args.Description;
        IsDefault = args.IsDefault;
        IsActive = args.IsActive;
        EntityVersion = args.EntityVersion;
        return this;
    }
}
