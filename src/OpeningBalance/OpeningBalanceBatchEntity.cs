/*
 * Holds one tenant's batch of opening balances: its lines, totals, and a lifecycle that moves from
 * Draft to Posted to Reversed. Batches come from three factories, for a trial balance, a cutover
 * to zero, and a patient reconciliation. The last kind carries client and ledger patient figures
 * and must be approved by someone other than its creator. While a batch is Draft, lines can be
 * added, totals set and approval recorded. MarkPosted ends all editing, and only a posted batch
 * can be marked reversed. Most money fields are rounded to 2 decimals away from zero.
 */
using System.Linq;
using RenneVel.GeneralLedger.Journal;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace RenneVel.GeneralLedger.OpeningBalance;

public class OpeningBalanceBatchEntity :
    FullAuditedAggregateRoot<Guid>,
    IMultiTenant
{
    public Guid? TenantId { get; private set; }
    public OpeningBalanceBatchKind Kind { get; private set; }
    public OpeningBalanceBatchStatus Status { get; private set; }
    public DateTime AsOfDate { get; private set; }
    public DateTime PostingDate { get; private set; }
    public string Description { get; private set; }
    public string SourceFileName { get; private set; }
    public decimal TotalDebit { get; private set; }
    public decimal TotalCredit { get; private set; }
    public decimal RoundingDifference { get; private set; }
    public Guid? RoundingAccountId { get; private set; }
    public decimal ClearingAmount { get; private set; }
    public decimal ExcludedPatientNet { get; private set; }
    public decimal? ClientPatientRemainder { get; private set; }
    public decimal? ClientPatientAdvance { get; private set; }
    public decimal? LedgerPatientReceivable { get; private set; }
    public decimal? LedgerPatientCredit { get; private set; }
    public Guid? ReconciliationAccountId { get; private set; }
    public DateTime? ApprovedAt { get; private set; }
    public Guid? ApprovedBy { get; private set; }
    public string PostedReference { get; private set; }
    public DateTime? PostedAt { get; private set; }
    public Guid? PostedBy { get; private set; }
    public DateTime? ReversalDate { get; private set; }
    public string ReversalReason { get; private set; }
    public DateTime? ReversedAt { get; private set; }
    public Guid? ReversedBy { get; private set; }

    /// <summary>
    /// Holds rejected lines as well as posted ones; PostedLines is the filtered, ordered view.
    /// </summary>
    public List<OpeningBalanceBatchLineEntity> Lines { get; private set; } = new();

    /// <summary>
    /// Parameterless constructor that leaves every field unset, for Entity Framework Core
    /// materialization.
    /// </summary>
    private OpeningBalanceBatchEntity()
    {
    }

    /// <summary>
    /// Both dates are cut to midnight with .Date, and every batch starts as Draft; CreatorId is set
    /// here because IsIndependentApprover later compares the approver with it.
    /// </summary>
    private OpeningBalanceBatchEntity(
        Guid id,
        Guid? tenantId,
        OpeningBalanceBatchKind kind,
        DateTime asOfDate,
        DateTime postingDate,
        string description,
        string sourceFileName,
        Guid? creatorId) : base(id)
    {
        TenantId = tenantId;
        CreatorId = creatorId;
        Kind = kind;
        Status = OpeningBalanceBatchStatus.Draft;
        AsOfDate = asOfDate.Date;
        PostingDate = postingDate.Date;
        Description = description;
        SourceFileName = sourceFileName;
    }

    /// <summary>
    /// Only trial balance batches keep a source file name and an optional account for the rounding
    /// difference.
    /// </summary>
    public static OpeningBalanceBatchEntity CreateTrialBalance(
        Guid id,
        Guid? tenantId,
        DateTime asOfDate,
        DateTime postingDate,
        string description,
        string sourceFileName,
        Guid? roundingAccountId,
        Guid? creatorId)
        => new(id, tenantId, OpeningBalanceBatchKind.TrialBalance, asOfDate, postingDate, description, sourceFileName, creatorId)
        {
            RoundingAccountId = roundingAccountId
        };

    /// <summary>
    /// The cutoff date becomes AsOfDate; there is no source file, rounding account or
    /// reconciliation figure.
    /// </summary>
    public static OpeningBalanceBatchEntity CreateCutoverZero(
        Guid id,
        Guid? tenantId,
        DateTime cutoffDate,
        DateTime postingDate,
        string description,
        Guid? creatorId)
        => new(id, tenantId, OpeningBalanceBatchKind.CutoverZero, cutoffDate, postingDate, description, null, creatorId);

    /// <summary>
    /// The four patient figures are rounded to 2 decimals away from zero, so 10.005 is stored as
    /// 10.01.
    /// </summary>
    public static OpeningBalanceBatchEntity CreatePatientReconciliation(
        Guid id,
        Guid? tenantId,
        DateTime cutoffDate,
        DateTime postingDate,
        string description,
        Guid reconciliationAccountId,
        decimal clientRemainder,
        decimal clientAdvance,
        decimal ledgerReceivable,
        decimal ledgerCredit,
        Guid? creatorId)
        => new(id, tenantId, OpeningBalanceBatchKind.PatientReconciliation, cutoffDate, postingDate, description, null, creatorId)
        {
            ReconciliationAccountId = reconciliationAccountId,
            ClientPatientRemainder = Piastre(clientRemainder),
            ClientPatientAdvance = Piastre(clientAdvance),
            LedgerPatientReceivable = Piastre(ledgerReceivable),
            LedgerPatientCredit = Piastre(ledgerCredit)
        };

    /// <summary>
    /// Null unless both figures are set, which only the patient reconciliation factory does; for
    /// example, a remainder of 500 and an advance of 120 give 380.
    /// </summary>
    public decimal? ClientPatientNet =>
        ClientPatientRemainder.HasValue && ClientPatientAdvance.HasValue
            ? ClientPatientRemainder.Value - ClientPatientAdvance.Value
            : null;

    /// <summary>
    /// Same rule for the ledger side: a receivable of 1000 and a credit of 250 give 750, and a
    /// missing figure gives null.
    /// </summary>
    public decimal? LedgerPatientNet =>
        LedgerPatientReceivable.HasValue && LedgerPatientCredit.HasValue
            ? LedgerPatientReceivable.Value - LedgerPatientCredit.Value
            : null;

    /// <summary>
    /// Only patient reconciliation batches need approval before posting; the other kinds go
    /// straight from Draft to Posted.
    /// </summary>
    public bool RequiresApproval => Kind == OpeningBalanceBatchKind.PatientReconciliation;
    /// <summary>
    /// A batch counts as approved once ApprovedAt has been stored, which only Approve does.
    /// </summary>
    public bool IsApproved => ApprovedAt.HasValue;

    /// <summary>
    /// Both ids must be present and different, so a batch created with no CreatorId can never be
    /// approved and, if it needs approval, can never be posted.
    /// </summary>
    public bool IsIndependentApprover(Guid? userId)
        => userId.HasValue && CreatorId.HasValue && userId != CreatorId;

    public OpeningBalanceBatchLineEntity AddLine(
        Guid lineId,
        OpeningBalanceBatchLineArgs args)
    {
        // Checked first, so a posted or reversed batch cannot gain lines; the new line takes this
        // batch's Id as its BatchId.
        EnsureDraft();

        var line = OpeningBalanceBatchLineEntity.Create(lineId, Id, args);
        Lines.Add(line);
        return line;
    }

    /// <summary>
    /// Can be called repeatedly while Draft, each call overwriting the last; RoundingDifference is
    /// stored exactly as given, while the other four values are rounded to 2 decimals.
    /// </summary>
    public void SetTotals(
        decimal totalDebit,
        decimal totalCredit,
        decimal roundingDifference,
        decimal clearingAmount,
        decimal excludedPatientNet)
    {
        EnsureDraft();
        TotalDebit = Piastre(totalDebit);
        TotalCredit = Piastre(totalCredit);
        RoundingDifference = roundingDifference;
        ClearingAmount = Piastre(clearingAmount);
        ExcludedPatientNet = Piastre(excludedPatientNet);
    }

    /// <summary>
    /// Checks run in order: the batch must be Draft, the kind must need approval, it must not
    /// already be approved, and the approver must differ from the creator; approvedAt keeps its
    /// time part.
    /// </summary>
    public void Approve(DateTime approvedAt, Guid? approvedBy)
    {
        EnsureDraft();

        if (!RequiresApproval)
        {
            throw new BusinessException("GeneralLedger:OpeningBalanceBatchApprovalNotRequired");
        }

        if (IsApproved)
        {
            throw new BusinessException("GeneralLedger:OpeningBalanceBatchAlreadyApproved");
        }

        if (!IsIndependentApprover(approvedBy))
        {
            throw new BusinessException("GeneralLedger:OpeningBalanceBatchSelfApproval");
        }

        ApprovedAt = approvedAt;
        ApprovedBy = approvedBy;
    }

    public void MarkPosted(
        string reference,
        DateTime postedAt,
        Guid? postedBy)
    {
        EnsureDraft();

        // A reconciliation batch that has not been approved cannot be posted; other kinds skip
        // this check.
        if (RequiresApproval && !IsApproved)
        {
            throw new BusinessException("GeneralLedger:OpeningBalanceBatchNotApproved");
        }

        // Once Posted, EnsureDraft fails, so no further lines, totals, approval or posting are
        // possible.
        Status = OpeningBalanceBatchStatus.Posted;
        PostedReference = reference;
        PostedAt = postedAt;
        PostedBy = postedBy;
    }

    public void MarkReversed(
        DateTime reversalDate,
        string reason,
        DateTime reversedAt,
        Guid? reversedBy)
    {
        // Only a Posted batch passes, so a Draft batch cannot be reversed and a reversed batch
        // cannot be reversed again.
        if (Status != OpeningBalanceBatchStatus.Posted)
        {
            throw new BusinessException("GeneralLedger:OpeningBalanceBatchNotPosted");
        }

        Status = OpeningBalanceBatchStatus.Reversed;
        // The reversal date keeps only its date part, while ReversedAt keeps the full timestamp.
        ReversalDate = reversalDate.Date;
        ReversalReason = reason;
        ReversedAt = reversedAt;
        ReversedBy = reversedBy;
    }

    /// <summary>
    /// Drops lines of kind RejectedReversalForbidden and sorts by LineNumber; OrderBy is stable, so
    /// lines sharing a number keep the order in which they were added.
    /// </summary>
    public IEnumerable<OpeningBalanceBatchLineEntity> PostedLines
        => Lines.Where(x => x.IsPosted).OrderBy(x => x.LineNumber);

    /// <summary>
    /// Guard shared by AddLine, SetTotals, Approve and MarkPosted, which all throw once the batch
    /// has left Draft.
    /// </summary>
    private void EnsureDraft()
    {
        if (Status != OpeningBalanceBatchStatus.Draft)
        {
            throw new BusinessException("GeneralLedger:OpeningBalanceBatchNotDraft");
        }
    }

    /// <summary>
    /// Rounds to 2 decimals with midpoints away from zero: 2.345 becomes 2.35 and -2.345 becomes
    /// -2.35.
    /// </summary>
    private static decimal Piastre(decimal value)
        => Math.Round(value, 2, MidpointRounding.AwayFromZero);
}

/// <summary>
/// One line of a batch, holding an account reference, a debit and a credit rounded to 2 decimals,
/// an optional party and branch, and notes or issue text. Its Create method is internal, so outside
/// this assembly lines are made through the batch's AddLine. A line counts as posted unless its
/// kind marks it as rejected.
/// </summary>
public class OpeningBalanceBatchLineEntity : Entity<Guid>
{
    public Guid BatchId { get; private set; }
    public int LineNumber { get; private set; }
    public OpeningBalanceBatchLineKind Kind { get; private set; }
    public string AccountCode { get; private set; }
    public string AccountName { get; private set; }
    public Guid? AccountId { get; private set; }
    public decimal Debit { get; private set; }
    public decimal Credit { get; private set; }
    public JournalPartyType? PartyType { get; private set; }
    public Guid? PartyId { get; private set; }
    public Guid? BranchId { get; private set; }
    public string Notes { get; private set; }
    public string Issue { get; private set; }

    private OpeningBalanceBatchLineEntity()
    {
    }

    private OpeningBalanceBatchLineEntity(
        Guid id,
        Guid batchId,
        OpeningBalanceBatchLineArgs args) : base(id)
    {
        BatchId = batchId;
        LineNumber = args.LineNumber;
        Kind = args.Kind;
        // A null account code is stored as an empty string; the account name is copied as it is.
        AccountCode = args.AccountCode ?? string.Empty;
        AccountName = args.AccountName;
        AccountId = args.AccountId;
        Debit = Math.Round(args.Debit, 2, MidpointRounding.AwayFromZero);
        Credit = Math.Round(args.Credit, 2, MidpointRounding.AwayFromZero);
        // Party type and party id are kept only as a pair: if either is null, both end up null, so
        // a type given without an id stores neither.
        PartyType = args.PartyId is null ? null : args.PartyType;
        PartyId = args.PartyType is null ? null : args.PartyId;
        BranchId = args.BranchId;
        Notes = args.Notes;
        Issue = args.Issue;
    }

    internal static OpeningBalanceBatchLineEntity Create(
        Guid id,
        Guid batchId,
        OpeningBalanceBatchLineArgs args)
        => new(id, batchId, args);

    /// <summary>
    /// Positive for a debit-side line; for example, a debit of 0 and a credit of 150 give -150.
    /// </summary>
    public decimal Net => Debit - Credit;
    public bool IsPosted => Kind != OpeningBalanceBatchLineKind.RejectedReversalForbidden;
}

/// <summary>
/// Input for AddLine. Kind defaults to GlMapped, and the constructor rounds Debit and Credit and
/// pairs PartyType with PartyId.
/// </summary>
public sealed class OpeningBalanceBatchLineArgs
{
    public int LineNumber { get; set; }
    public OpeningBalanceBatchLineKind Kind { get; set; } = OpeningBalanceBatchLineKind.GlMapped;
    public string AccountCode { get; set; }
    public string AccountName { get; set; }
    public Guid? AccountId { get; set; }
    public decimal Debit { get; set; }
    public decimal Credit { get; set; }
    public JournalPartyType? PartyType { get; set; }
    public Guid? PartyId { get; set; }
    public Guid? BranchId { get; set; }
    public string Notes { get; set; }
    public string Issue { get; set; }
}
