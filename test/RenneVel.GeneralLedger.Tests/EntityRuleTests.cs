/*
 * Checks the rules that ledger entities enforce by themselves, without a manager: expense and
 * category updates, fixed asset depreciation, take-on and disposal, payable settlement, receipt,
 * revenue-map and payment-instrument updates, posting reversals, and the opening-balance batch
 * workflow. Entities are changed through their own methods, saved with InsertAsync or UpdateAsync,
 * and read back with ReloadAsync, so the assertions see stored values and their rounding. Refusals
 * surface as BusinessException codes, which Code captures.
 */
using Microsoft.Extensions.Localization;
using RenneVel.GeneralLedger.Args.Expense;
using RenneVel.GeneralLedger.Args.FixedAssets;
using RenneVel.GeneralLedger.Args.Payables;
using RenneVel.GeneralLedger.Args.PaymentInstrument;
using RenneVel.GeneralLedger.Args.ReceiptAccount;
using RenneVel.GeneralLedger.Args.RevenueMapping;
using RenneVel.GeneralLedger.Expense;
using RenneVel.GeneralLedger.FixedAssets;
using RenneVel.GeneralLedger.Localization;
using RenneVel.GeneralLedger.OpeningBalance;
using RenneVel.GeneralLedger.Payables;
using RenneVel.GeneralLedger.PaymentInstrument;
using RenneVel.GeneralLedger.Posting;
using RenneVel.GeneralLedger.ReceiptAccount;
using RenneVel.GeneralLedger.RevenueMapping;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace RenneVel.GeneralLedger.Tests;

public class EntityRuleTests : GeneralLedgerTestBase
{
    /// <summary>
    /// Persists a changed entity through its generic repository so that a following ReloadAsync
    /// reads the saved row.
    /// </summary>
    private Task UpdateAsync<TEntity>(TEntity entity) where TEntity : Entity<Guid>
        => Get<IRepository<TEntity, Guid>>().UpdateAsync(entity, autoSave: true);

    /// <summary>
    /// Assert.Throws demands exactly BusinessException, not a subclass, and hands back its code for
    /// comparison with the GeneralLedger: error codes.
    /// </summary>
    private static string Code(Action action) => Assert.Throws<BusinessException>(action).Code!;

    [Fact]
    public async Task Expense_and_category_create_update_voucher_and_cheque_are_persisted()
    {
        var category = await InsertAsync(ExpenseCategoryEntity.Create(new CreateExpenseCategoryArgs { Id = Guid.NewGuid(), Name = "Rent", ExpenseSubAccountId = Guid.NewGuid() }));
        // Update without ExpenseSubAccountId keeps the existing one, as the reload below shows.
        category.Update(new UpdateExpenseCategoryArgs { Name = "Office rent" });
        await UpdateAsync(category);
        var expense = await InsertAsync(ExpenseEntity.Create(new CreateExpenseArgs { Id = Guid.NewGuid(), Amount = 10m, CategoryId = category.Id, ExpenseDate = new DateTime(2025, 4, 1) }));

        // Amount 99.123456 is stored as 99.12346, five decimal places. The second AssignVoucherNo
        // leaves the first number in place, and SetCheque records cheque number 778.
        expense.Update(new UpdateExpenseArgs { Amount = 99.123456m, CategoryId = category.Id, SettlementType = ExpenseSettlementTypeEnum.Cheque, ExpenseDate = new DateTime(2025, 4, 2) });
        expense.AssignVoucherNo("CHV-2025-000001");
        expense.AssignVoucherNo("CHV-2025-000002");
        expense.SetCheque("778", new DateTime(2025, 4, 3), "Bank");
        await UpdateAsync(expense);

        var storedCategory = await ReloadAsync<ExpenseCategoryEntity>(category.Id);
        Assert.Equal(("Office rent", category.ExpenseSubAccountId), (storedCategory.Name, storedCategory.ExpenseSubAccountId));
        var stored = await ReloadAsync<ExpenseEntity>(expense.Id);
        Assert.Equal((99.12346m, ExpenseSettlementTypeEnum.Cheque, "CHV-2025-000001", "778"), (stored.Amount, stored.SettlementType, stored.VoucherNo, stored.ChequeNumber));
    }

    [Fact]
    public async Task Fixed_assets_category_asset_depreciation_take_on_disposal_and_rate_rule()
    {
        var category = await InsertAsync(FixedAssetCategoryEntity.Create(new CreateFixedAssetCategoryArgs { Id = Guid.NewGuid(), Name = "IT", DefaultUsefulLifeMonths = 36, AssetAccountId = Guid.NewGuid() }));
        // ClearAccounts wins over the AssetAccountId passed with it, so the reloaded asset account
        // is null, while the useful life becomes 48.
        category.Update(new UpdateFixedAssetCategoryArgs { ClearAccounts = true, AssetAccountId = Guid.NewGuid(), DefaultUsefulLifeMonths = 48 });
        await UpdateAsync(category);
        Assert.Equal((48, (Guid?)null), ((await ReloadAsync<FixedAssetCategoryEntity>(category.Id)).DefaultUsefulLifeMonths, (await ReloadAsync<FixedAssetCategoryEntity>(category.Id)).AssetAccountId));

        var asset = FixedAssetEntity.Create(new CreateFixedAssetArgs { Id = Guid.NewGuid(), Code = "FA1", Name = "Laptop", CategoryId = category.Id, Cost = 1000m, UsefulLifeMonths = 3, AcquisitionDate = new DateTime(2025, 1, 20), AcquisitionJournalId = Guid.NewGuid() });
        // Acquired on the 20th of a month, the asset is first depreciated for the period starting
        // on the 1st of the next month.
        Assert.Equal(new DateTime(2025, 2, 1), asset.FirstDepreciationPeriod());
        var charges = new List<decimal>();
        for (var month = 0; month < 3; month++)
        {
            var amount = asset.NextDepreciationAmount();
            charges.Add(amount);
            asset.RecordDepreciation(amount);
            await InsertAsync(FixedAssetDepreciationEntity.Create(new CreateFixedAssetDepreciationArgs { Id = Guid.NewGuid(), FixedAssetId = asset.Id, Amount = amount, Year = 2025, Month = month + 2 }));
        }
        // 1000 over 3 months gives 333.333…, charged as 333.33 twice. The last month takes the
        // remaining 1000 − 666.66 = 333.34, and the asset is then fully depreciated.
        Assert.Equal(new[] { 333.33m, 333.33m, 333.34m }, charges);
        Assert.Equal(FixedAssetStatusEnum.FullyDepreciated, asset.Status);
        Assert.Equal(3, await Get<IRepository<FixedAssetDepreciationEntity, Guid>>().GetCountAsync());
        // A cost of 0.05 over 12 months is less than a cent a month. Even so, after 12 charges the
        // accumulated total equals the cost and the asset is fully depreciated.
        var tiny = FixedAssetEntity.Create(new CreateFixedAssetArgs { Id = Guid.NewGuid(), Code = "FA3", Name = "Pen", Cost = 0.05m, UsefulLifeMonths = 12, AcquisitionJournalId = Guid.NewGuid() });
        for (var month = 0; month < 12; month++)
            tiny.RecordDepreciation(tiny.NextDepreciationAmount());
        Assert.Equal((FixedAssetStatusEnum.FullyDepreciated, 0.05m), (tiny.Status, tiny.AccumulatedDepreciation));

        // Disposal is recorded before this asset's first insert. The stored row shows status
        // Disposed and a net book value of 0.
        asset.MarkDisposed(new DateTime(2025, 9, 1), Guid.NewGuid());
        await InsertAsync(asset);
        Assert.Equal((FixedAssetStatusEnum.Disposed, 0m), ((await ReloadAsync<FixedAssetEntity>(asset.Id)).Status, (await ReloadAsync<FixedAssetEntity>(asset.Id)).NetBookValue));

        // Cost 500 less salvage 100 leaves 400 to depreciate, and the opening accumulated
        // depreciation is already 400, so the take-on asset starts fully depreciated. Depreciated
        // through mid-month, its next period starts on the 1st of the following month.
        var takeOn = FixedAssetEntity.CreateTakeOn(new CreateTakeOnFixedAssetArgs { Id = Guid.NewGuid(), Code = "FA2", Name = "Desk", Cost = 500m, SalvageValue = 100m, UsefulLifeMonths = 10, OpeningAccumulatedDepreciation = 400m, AcquisitionDate = new DateTime(2020, 1, 1), DepreciatedThroughDate = new DateTime(2024, 12, 15) });
        Assert.Equal((true, FixedAssetStatusEnum.FullyDepreciated, new DateTime(2025, 1, 1)), (takeOn.IsTakeOn, takeOn.Status, takeOn.FirstDepreciationPeriod()));

        // Both 0 and 100.01 percent fall outside the allowed range for the annual rate.
        Assert.Equal("GeneralLedger:FixedAssetAnnualRatePercentOutOfRange", Code(() => asset.UpdateDepreciationSettings(new UpdateFixedAssetDepreciationSettingsArgs { AnnualRatePercent = 0m })));
        Assert.Equal("GeneralLedger:FixedAssetAnnualRatePercentOutOfRange", Code(() => asset.UpdateDepreciationSettings(new UpdateFixedAssetDepreciationSettingsArgs { AnnualRatePercent = 100.01m })));
    }

    [Fact]
    public async Task Payable_settles_partly_then_fully_and_refuses_bad_amounts()
    {
        var payable = PayableEntity.Create(new CreatePayableArgs { Id = Guid.NewGuid(), Amount = 100m, SupplierName = "S", Memo = "M", IncurReferenceId = "R", DocumentNumber = "D" });

        // Settling 40 of 100 leaves 60 outstanding with status Partial. 60.00001 is over the
        // outstanding amount and throws without changing the payable, so the exact 60 then settles
        // it in full.
        payable.RecordSettlement(40m);
        Assert.Equal((PayableStatusEnum.Partial, 60m), (payable.Status, payable.Outstanding));
        var exceeds = Code(() => payable.RecordSettlement(60.00001m));
        payable.RecordSettlement(60m);
        await InsertAsync(payable);

        Assert.Equal((PayableStatusEnum.Settled, 100m), ((await ReloadAsync<PayableEntity>(payable.Id)).Status, (await ReloadAsync<PayableEntity>(payable.Id)).AmountSettled));
        // The captured code resolves through the GeneralLedger localizer to the English message.
        Assert.Equal("A settlement cannot exceed the payable's outstanding amount.", Get<IStringLocalizer<GeneralLedgerResource>>()[exceeds].Value);
        // On a settled payable, 0.000001 yields the must-be-positive code rather than the exceeds
        // code.
        Assert.Equal("GeneralLedger:PayableSettlementMustBePositive", Code(() => payable.RecordSettlement(0.000001m)));
    }

    [Fact]
    public async Task Receipt_account_revenue_map_and_payment_instrument_create_and_update_are_persisted()
    {
        var account = Guid.NewGuid();
        var receipt = await InsertAsync(ReceiptAccountEntity.Create(new CreateReceiptAccountArgs { Id = Guid.NewGuid(), DisplayName = "Front desk", AccountId = Guid.NewGuid() }));
        // Update changes only the fields its args carry. The receipt's DisplayName, the revenue
        // map's patient account and name, and the instrument's DisplayName and IsActive keep their
        // earlier values.
        receipt.Update(new UpdateReceiptAccountArgs { AccountId = account, IsActive = false });
        await UpdateAsync(receipt);
        var map = await InsertAsync(RevenueAccountMapEntity.Create(new CreateRevenueAccountMapArgs { Id = Guid.NewGuid(), ModalityGroupId = Guid.NewGuid(), ModalityGroupName = "MRI", PatientRevenueAccountId = Guid.NewGuid() }));
        map.Update(new UpdateRevenueAccountMapArgs { InsurerRevenueAccountId = account });
        await UpdateAsync(map);
        var instrument = await InsertAsync(PaymentInstrumentEntity.Create(new CreatePaymentInstrumentArgs { Id = Guid.NewGuid(), InstrumentType = PaymentInstrumentTypeEnum.Wallet, DisplayName = "Wallet", Handle = "010", SettlementAccountId = Guid.NewGuid() }));
        instrument.Update(new UpdatePaymentInstrumentArgs { Handle = "011", RequireProof = false });
        await UpdateAsync(instrument);

        var storedReceipt = await ReloadAsync<ReceiptAccountEntity>(receipt.Id);
        Assert.Equal(("Front desk", account, false), (storedReceipt.DisplayName, storedReceipt.AccountId, storedReceipt.IsActive));
        var storedMap = await ReloadAsync<RevenueAccountMapEntity>(map.Id);
        Assert.Equal(("MRI", map.PatientRevenueAccountId, account), (storedMap.ModalityGroupName, storedMap.PatientRevenueAccountId, storedMap.InsurerRevenueAccountId));
        var storedInstrument = await ReloadAsync<PaymentInstrumentEntity>(instrument.Id);
        Assert.Equal(("Wallet", "011", false, true), (storedInstrument.DisplayName, storedInstrument.Handle, storedInstrument.RequireProof, storedInstrument.IsActive));
    }

    [Fact]
    public async Task Posting_record_original_and_its_reversal_marker()
    {
        var original = await InsertAsync(PostingRecordEntity.CreateOriginal(Guid.NewGuid(), null, "EXP-1", "expense", new DateTime(2025, 1, 1)));
        // The reversal's reference is the original's with -REV appended. It copies the rule key
        // and keeps the original reference and the reason, while the original itself stays of type
        // Original.
        var reversal = await InsertAsync(PostingRecordEntity.CreateReversal(Guid.NewGuid(), null, original, new DateTime(2025, 1, 2), "typo"));

        var stored = await ReloadAsync<PostingRecordEntity>(reversal.Id);
        Assert.Equal(("EXP-1-REV", "expense", TransactionTypeEnum.Reversal, "EXP-1", "typo"), (stored.ReferenceId, stored.RuleKey, stored.TransactionType, stored.OriginalReferenceId, stored.Reason));
        Assert.Equal(TransactionTypeEnum.Original, (await ReloadAsync<PostingRecordEntity>(original.Id)).TransactionType);
    }

    [Fact]
    public async Task Opening_balance_batch_lines_totals_posting_and_reversal()
    {
        var batch = OpeningBalanceBatchEntity.CreateTrialBalance(Guid.NewGuid(), null, new DateTime(2024, 12, 31, 10, 0, 0), new DateTime(2025, 1, 1), "TB", "tb.xlsx", null, Guid.NewGuid());
        batch.AddLine(Guid.NewGuid(), new OpeningBalanceBatchLineArgs { LineNumber = 2, AccountCode = "1000", Debit = 10.005m, PartyId = Guid.NewGuid() });
        batch.AddLine(Guid.NewGuid(), new OpeningBalanceBatchLineArgs { LineNumber = 1, AccountCode = "2000", Credit = 10.01m });
        batch.AddLine(Guid.NewGuid(), new OpeningBalanceBatchLineArgs { LineNumber = 3, Kind = OpeningBalanceBatchLineKind.RejectedReversalForbidden });
        batch.SetTotals(10.005m, 10.01m, 0m, 0m, 0m);

        // A trial-balance batch refuses approval and posts without one. Once it is posted, adding
        // a line is refused because the batch is no longer a draft.
        Assert.Equal("GeneralLedger:OpeningBalanceBatchApprovalNotRequired", Code(() => batch.Approve(DateTime.UtcNow, Guid.NewGuid())));
        batch.MarkPosted("OB-1", DateTime.UtcNow, null);
        Assert.Equal("GeneralLedger:OpeningBalanceBatchNotDraft", Code(() => batch.AddLine(Guid.NewGuid(), new OpeningBalanceBatchLineArgs())));
        await InsertAsync(batch);

        var stored = await ReloadAsync<OpeningBalanceBatchEntity>(batch.Id);
        Assert.Equal(new[] { "2000", "1000" }, stored.PostedLines.Select(l => l.AccountCode));
        Assert.Equal((10.01m, (Guid?)null, new DateTime(2024, 12, 31), OpeningBalanceBatchStatus.Posted), (stored.Lines.Single(l => l.LineNumber == 2).Debit, stored.Lines.Single(l => l.LineNumber == 2).PartyId, stored.AsOfDate, stored.Status));
        // Reversal needs status Posted, so the second attempt is refused with the not-posted code.
        stored.MarkReversed(new DateTime(2025, 2, 3, 9, 0, 0), "wrong file", DateTime.UtcNow, null);
        Assert.Equal(OpeningBalanceBatchStatus.Reversed, stored.Status);
        Assert.Equal("GeneralLedger:OpeningBalanceBatchNotPosted", Code(() => stored.MarkReversed(DateTime.UtcNow, "again", DateTime.UtcNow, null)));
    }

    [Fact]
    public void Patient_reconciliation_needs_an_independent_single_approval_before_posting()
    {
        var creator = Guid.NewGuid();
        var batch = OpeningBalanceBatchEntity.CreatePatientReconciliation(Guid.NewGuid(), null, new DateTime(2024, 12, 31), new DateTime(2025, 1, 1), "PR", Guid.NewGuid(), 100.005m, 20m, 90m, 5m, creator);

        // The client net of 80.01 is 100.005 − 20 = 80.005 rounded to two places, and the ledger
        // net of 85 is 90 − 5.
        Assert.Equal((80.01m, 85m), (batch.ClientPatientNet, batch.LedgerPatientNet));
        // Posting needs an approval first. The creator, or a null approver, counts as
        // self-approval, and only one approval is accepted.
        Assert.Equal("GeneralLedger:OpeningBalanceBatchNotApproved", Code(() => batch.MarkPosted("PR-1", DateTime.UtcNow, creator)));
        Assert.Equal("GeneralLedger:OpeningBalanceBatchSelfApproval", Code(() => batch.Approve(DateTime.UtcNow, creator)));
        Assert.Equal("GeneralLedger:OpeningBalanceBatchSelfApproval", Code(() => batch.Approve(DateTime.UtcNow, null)));
        batch.Approve(DateTime.UtcNow, Guid.NewGuid());
        Assert.Equal("GeneralLedger:OpeningBalanceBatchAlreadyApproved", Code(() => batch.Approve(DateTime.UtcNow, Guid.NewGuid())));
        // After someone other than the creator approves, the creator may post the batch.
        batch.MarkPosted("PR-1", DateTime.UtcNow, creator);
        Assert.Equal(OpeningBalanceBatchStatus.Posted, batch.Status);
    }
}
