/*
 * Keeps one marker for each ledger posting of a business document, and a separate marker when that
 * posting is reversed. CreateOriginal stamps an Original marker with no link and no reason.
 * CreateReversal derives its reference from the original's through
 * PostingConsts.ReversalReferenceOf, copies the original's rule key, and stores the original
 * reference and a reason. Every property has a private setter, so a marker cannot be changed
 * through this class once created.
 */
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.Posting;

/// <summary>
/// Records that a business document has been posted to the ledger.
/// A reversal draws a marker too, using the PostingConsts.ReversalReferenceOf convention.
/// </summary>
public class PostingRecordEntity : CreationAuditedAggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    /// <summary>The business document identifier posted to the ledger.</summary>
    public string ReferenceId { get; private set; }

    /// <summary>The rule that posted it.</summary>
    public string RuleKey { get; private set; }

    public DateTime PostingDate { get; private set; }

    public TransactionTypeEnum TransactionType { get; private set; }

    /// <summary>For a reversal, the reference of the posting it reverses.</summary>
    public string OriginalReferenceId { get; private set; }

    public string Reason { get; private set; }

    /// <summary>
    /// Parameterless constructor that leaves every field unset; Entity Framework Core can use it
    /// when materializing rows.
    /// </summary>
    private PostingRecordEntity()
    {
    }

    private PostingRecordEntity(
        Guid id,
        Guid? tenantId,
        string referenceId,
        string ruleKey,
        DateTime postingDate,
        TransactionTypeEnum transactionType,
        string originalReferenceId,
        string reason)
        : base(id)
    {
        TenantId = tenantId;
        ReferenceId = referenceId;
        RuleKey = ruleKey;
        PostingDate = postingDate;
        TransactionType = transactionType;
        OriginalReferenceId = originalReferenceId;
        Reason = reason;
    }

    public static PostingRecordEntity CreateOriginal(
        Guid id, Guid? tenantId, string referenceId, string ruleKey, DateTime postingDate)
        => new PostingRecordEntity(id, tenantId, referenceId, ruleKey, postingDate,
            TransactionTypeEnum.Original, originalReferenceId: null, reason: null);

    /// <summary>
    /// The posting date and tenant come from the caller rather than from the original, so a
    /// reversal may carry a different date from the posting it undoes.
    /// </summary>
    public static PostingRecordEntity CreateReversal(
        Guid id, Guid? tenantId, PostingRecordEntity original, DateTime postingDate, string reason)
        => new PostingRecordEntity(id, tenantId,
            PostingConsts.ReversalReferenceOf(original.ReferenceId), original.RuleKey,
            postingDate, TransactionTypeEnum.Reversal, original.ReferenceId, reason);
}
