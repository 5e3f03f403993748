/*
 * Stand-in for the maker's shared libraries (Melteria.Shared, Med.Shared.Responses), which can't be
 * had here. It holds only what the general ledger files need: the sharedDomainModule that
 * GeneralLedgerDomainModule depends on, and the namespaces the files name in their usings. Each
 * namespace carries one internal marker type, because a namespace with no types does not reach a
 * referencing assembly. No behaviour of the real libraries is reproduced.
 */
using Volo.Abp.Modularity;

namespace Melteria.Shared
{
    public class sharedDomainModule : AbpModule
    {
    }
}

namespace Melteria.Shared.Domain
{
    internal static class NamespaceMarker { }
}

namespace Melteria.Shared.Domain.Managers
{
    internal static class NamespaceMarker { }
}

namespace Melteria.Shared.Args.Common
{
    internal static class NamespaceMarker { }
}

namespace Melteria.Shared.Stores
{
    internal static class NamespaceMarker { }
}

namespace Med.Shared.Responses
{
    internal static class NamespaceMarker { }
}
