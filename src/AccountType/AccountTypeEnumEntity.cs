/*
 * Stores an account type as an integer-keyed row with a name. Create is the only public way to
 * build one, and the caller supplies the id, which is not generated here.
 */
using System.Security.AccessControl;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;

namespace RenneVel.GeneralLedger.AccountType;

public class AccountTypeEnumEntity : Entity<int>
{
    public string Name { get; internal set; }

    private AccountTypeEnumEntity()
    { }

    private AccountTypeEnumEntity(int id, string name)
        : base(id)
    {
        Id = id;
        Name = name;
    }

    public static AccountTypeEnumEntity Create(int id, string name)
    {
        return new(id, name);
    }
}
