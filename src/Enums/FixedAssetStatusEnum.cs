/*
 * Fixed asset lifecycle states; an unset status reads as Active.
 */
namespace RenneVel.GeneralLedger;

public enum FixedAssetStatusEnum
{
    Active,
    FullyDepreciated,
    Disposed
}
