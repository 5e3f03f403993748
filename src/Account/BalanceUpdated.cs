/*
 * Local event raised by AccountEntity.UpdateBalance and published when the account is saved.
 */
namespace RenneVel.GeneralLedger.Account;

public class BalanceUpdated
{
    public Guid? TenantId { get; }
    public Guid AccountId { get; }
    public decimal Balance { get; }

    public BalanceUpdated(Guid? tenantId, Guid accountId, decimal balance)
    {
        TenantId = tenantId;
        AccountId = accountId;
        Balance = balance;
    }
}
