/*
 * Links a modality group to two revenue accounts, one for patients and one for insurers; the
 * update shape makes each field optional.
 */
namespace RenneVel.GeneralLedger.Args.RevenueMapping;

public class CreateRevenueAccountMapArgs
{
    public Guid Id { get; set; }
    public Guid ModalityGroupId { get; set; }
    public string ModalityGroupName { get; set; } = null!;
    public Guid PatientRevenueAccountId { get; set; }
    public Guid InsurerRevenueAccountId { get; set; }
}

public class UpdateRevenueAccountMapArgs
{
    public string? ModalityGroupName { get; set; }
    public Guid? PatientRevenueAccountId { get; set; }
    public Guid? InsurerRevenueAccountId { get; set; }
}
