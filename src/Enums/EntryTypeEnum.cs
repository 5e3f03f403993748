/*
 * Entry origin; Manual is 0 and the default, System is 1.
 */
namespace RenneVel.GeneralLedger;

public enum EntryTypeEnum
{
    Manual,
    System
}
