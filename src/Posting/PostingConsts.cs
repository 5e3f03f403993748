namespace RenneVel.GeneralLedger.Posting;

public static class PostingConsts
{
    public const string ReversalReferenceSuffix = "-REV";

    /// <summary>The reference of the marker that reverses the posting of <paramref name="referenceId"/>.</summary>
    public static string ReversalReferenceOf(string referenceId) => referenceId + ReversalReferenceSuffix;
}
