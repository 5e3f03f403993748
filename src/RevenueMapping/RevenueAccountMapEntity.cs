/*
 * Maps one service group to the two revenue accounts used for patient income and for insurer
 * income, kept per tenant. A record is built only through Create from an args object. Update then
 * applies just the values the caller supplies and keeps the rest.
 */
using RenneVel.GeneralLedger.Args.RevenueMapping;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.RevenueMapping;

public class RevenueAccountMapEntity : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; internal set; }

    public Guid ModalityGroupId { get; internal set; }

    /// <summary>
    /// denormalization
    /// </summary>
    public string ModalityGroupName { get; internal set; }
    public Guid PatientRevenueAccountId { get; internal set; }
    public Guid InsurerRevenueAccountId { get; internal set; }
    private RevenueAccountMapEntity()
    {

    }
    /// <summary>
    /// TenantId is not taken from args, and no method in this class changes ModalityGroupId after
    /// creation.
    /// </summary>
    private RevenueAccountMapEntity(CreateRevenueAccountMapArgs args) : base(args.Id)
    {
        ModalityGroupId = args.ModalityGroupId;
        ModalityGroupName = args.ModalityGroupName;
        PatientRevenueAccountId = args.PatientRevenueAccountId;
        InsurerRevenueAccountId = args.InsurerRevenueAccountId;
    }
    public static RevenueAccountMapEntity Create(CreateRevenueAccountMapArgs args)
      => new RevenueAccountMapEntity(args);

    public void Update(UpdateRevenueAccountMapArgs args)
    {
        // A null name keeps the stored one, so this denormalized name can be replaced but never
        // cleared through Update.
        ModalityGroupName = args.ModalityGroupName ?? ModalityGroupName;
        if (args.PatientRevenueAccountId.HasValue)
            PatientRevenueAccountId = args.PatientRevenueAccountId.Value;

        if (args.InsurerRevenueAccountId.HasValue)
            InsurerRevenueAccountId = args.InsurerRevenueAccountId.Value;
    }
}
