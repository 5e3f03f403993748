namespace RenneVel.GeneralLedger.Account;

/// <summary>
/// Propagates an account's <see cref="AccountEntity.RootId"/> and <see cref="AccountEntity.Depth"/>
/// to all of its descendants after a reparent, so they do not keep stale values.
/// </summary>
public interface IAccountSubtreeRestamper
{
    /// <summary>
    /// Walks the subtree rooted at <paramref name="accountId"/> and re-stamps its
    /// descendants from <paramref name="rootId"/> and <paramref name="depth"/>.
    /// </summary>
    Task<int> RestampDescendantsAsync(Guid accountId, Guid rootId, int depth, CancellationToken cancellationToken = default);
}
