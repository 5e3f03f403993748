/*
 * A lookup row with a byte key and a display name, built only through Create; the private
 * parameterless constructor serves row materialization.
 */
using Volo.Abp.Domain.Entities;

namespace RenneVel.GeneralLedger.EnumEntity;

public class AccountDefaultTypeEnumEntity : Entity<byte>
{
    public string Name { get; internal set; } = null!;

    private AccountDefaultTypeEnumEntity()
    {
    }

    private AccountDefaultTypeEnumEntity(
        byte id,
        string name)
        : base(id)
    {
        Id = id;
        Name = name;
    }

    public static AccountDefaultTypeEnumEntity Create(byte id, string name)
    {
        return new AccountDefaultTypeEnumEntity(id, name);
    }
}
