namespace RenneVel.GeneralLedger.Account;

/// <summary>
/// Lock guarding account-tree mutations.
/// </summary>
public interface IAccountPostingLock
{
    /// <summary>Acquires a lock keyed by <paramref name="key"/>.</summary>
    Task AcquireAsync(string key);
}
