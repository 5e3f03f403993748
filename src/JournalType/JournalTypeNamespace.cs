/*
 * IJournalManager names this namespace in its usings; it holds no journal-type code yet.
 */
namespace RenneVel.GeneralLedger.JournalType;

internal static class JournalTypeNamespace
{
}
