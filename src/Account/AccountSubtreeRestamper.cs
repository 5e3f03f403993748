/*
 * Re-stamps RootId and Depth of every descendant of a moved account, level by level: a child of
 * the account gets depth + 1, a grandchild depth + 2, and all of them the account's root. The
 * values are not stored, so the loaded accounts carry them for the rest of the scope.
 */
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace RenneVel.GeneralLedger.Account;

public class AccountSubtreeRestamper : IAccountSubtreeRestamper, ITransientDependency
{
    private readonly IRepository<AccountEntity, Guid> AccountRepository;

    public AccountSubtreeRestamper(IRepository<AccountEntity, Guid> accountRepository)
    {
        AccountRepository = accountRepository;
    }

    public async Task<int> RestampDescendantsAsync(Guid accountId, Guid rootId, int depth, CancellationToken cancellationToken = default)
    {
        var count = 0;
        var visited = new HashSet<Guid> { accountId };
        var frontier = new List<Guid> { accountId };
        for (var level = 1; frontier.Count > 0; level++)
        {
            var children = await (await AccountRepository.GetQueryableAsync())
                .Where(a => a.ParentId.HasValue && frontier.Contains(a.ParentId.Value))
                .ToListAsync(cancellationToken);

            frontier = new List<Guid>();
            foreach (var child in children.Where(c => visited.Add(c.Id)))
            {
                child.ApplyHierarchy(rootId, depth + level);
                frontier.Add(child.Id);
                count++;
            }
        }

        return count;
    }
}
