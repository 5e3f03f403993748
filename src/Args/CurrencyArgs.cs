/*
 * Currency input shapes: the create shape inherits every update field, EntityVersion included, and
 * adds the id and an optional tenant id.
 */
namespace RenneVel.GeneralLedger.Args.Currency;

public class CreateCurrencyArgs : UpdateCurrencyArgs
{
    public Guid Id { get; set; }
    public Guid? TenantId { get; set; }
}

public class UpdateCurrencyArgs
{
    public string Code { get; set; } = null!;
    public string Name { get; set; } = null!;
    public decimal ExchangeRate { get; set; }
    public string Description { get; set; } = null!;
    public bool IsDefault { get; set; }
    public bool IsActive { get; set; }
    public int EntityVersion { get; set; }
}
