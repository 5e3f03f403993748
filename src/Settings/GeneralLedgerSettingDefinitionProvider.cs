/*
 * Defines the expense voucher-number formats that ExpenseVoucherNumberIssuer reads. Index 0 is the
 * branch name, 1 the fiscal year and 2 the counter value; the defaults are the issuer's fallbacks.
 */
using Volo.Abp.Settings;

namespace RenneVel.GeneralLedger.Settings;

public class GeneralLedgerSettingDefinitionProvider : SettingDefinitionProvider
{
    public const string CashVoucherNumberFormat = "GeneralLedger.Expenses.CashVoucherNumberFormat";
    public const string ChequeVoucherNumberFormat = "GeneralLedger.Expenses.ChequeVoucherNumberFormat";

    public override void Define(ISettingDefinitionContext context)
    {
        context.Add(
            new SettingDefinition(CashVoucherNumberFormat, "CPV-{1}-{2:000000}"),
            new SettingDefinition(ChequeVoucherNumberFormat, "CHV-{1}-{2:000000}"));
    }
}
