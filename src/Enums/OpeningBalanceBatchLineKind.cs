/*
 * Opening balance line kinds; an unset kind reads as GlMapped.
 */
namespace RenneVel.GeneralLedger;

public enum OpeningBalanceBatchLineKind
{
    GlMapped,
    RejectedReversalForbidden
}
