/*
 * Maps every general ledger entity to a table named GeneralLedgeDbProperties.DbTablePrefix plus the
 * entity name, in GeneralLedgeDbProperties.DbSchema. Value objects are owned, a batch's lines are
 * loaded with it, extra properties are stored as JSON, and ids are always given by the code.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using RenneVel.GeneralLedger.Account;
using RenneVel.GeneralLedger.AccountType;
using RenneVel.GeneralLedger.ChartOfAccount;
using RenneVel.GeneralLedger.Currency;
using RenneVel.GeneralLedger.EnumEntity;
using RenneVel.GeneralLedger.Expense;
using RenneVel.GeneralLedger.FixedAssets;
using RenneVel.GeneralLedger.Journal;
using RenneVel.GeneralLedger.Ledger;
using RenneVel.GeneralLedger.OpeningBalance;
using RenneVel.GeneralLedger.Payables;
using RenneVel.GeneralLedger.PaymentInstrument;
using RenneVel.GeneralLedger.Posting;
using RenneVel.GeneralLedger.ReceiptAccount;
using RenneVel.GeneralLedger.RevenueMapping;
using Volo.Abp.Data;

namespace RenneVel.GeneralLedger.EntityFrameworkCore;

/// <summary>
/// A plain EF Core context; the EF Core module registers it as scoped and also makes it resolvable
/// as DbContext.
/// </summary>
public class GeneralLedgerDbContext : DbContext
{
    public GeneralLedgerDbContext(DbContextOptions<GeneralLedgerDbContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// Text columns follow the code's own null checks rather than its nullable annotations: an
    /// account's Identifier, for one, is null on every account but the system ones.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // With this convention removed, a non-nullable string property no longer becomes a
        // required column, so null Identifier values can be saved.
        configurationBuilder.Conventions.Remove(typeof(NonNullableReferencePropertyConvention));
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);

        // Currency lives in the account table as owned columns, named with EF's default Currency_
        // prefix.
        builder.Entity<AccountEntity>().OwnsOne(x => x.Currency);
        builder.Entity<AccountTypeEnumEntity>();
        builder.Entity<AccountDefaultTypeEnumEntity>();
        builder.Entity<ChartOfAccountEntity>();
        builder.Entity<CurrencyEntity>();
        builder.Entity<ExpenseCategoryEntity>();
        builder.Entity<ExpenseEntity>();
        builder.Entity<ExpenseVoucherCounterEntity>();
        builder.Entity<FixedAssetCategoryEntity>();
        builder.Entity<FixedAssetDepreciationEntity>();
        builder.Entity<FixedAssetEntity>();
        builder.Entity<JournalEntity>();
        builder.Entity<LedgerEntity>(b =>
        {
            // Both parts are owned, so their fields sit in the ledger table.
            b.OwnsOne(x => x.Account);
            b.OwnsOne(x => x.Journal);
        });
        builder.Entity<OpeningBalanceBatchEntity>(b =>
        {
            // PostedLines is not mapped; only Lines is stored, keyed by BatchId with no navigation
            // back, and it is loaded with every batch query.
            b.Ignore(x => x.PostedLines);
            b.HasMany(x => x.Lines).WithOne().HasForeignKey(x => x.BatchId);
            b.Navigation(x => x.Lines).AutoInclude();
        });
        builder.Entity<PayableEntity>();
        builder.Entity<PaymentInstrumentEntity>();
        builder.Entity<PostingRecordEntity>();
        builder.Entity<ReceiptAccountEntity>();
        builder.Entity<RevenueAccountMapEntity>();

        // Compares dictionaries by their JSON text and takes snapshots by a JSON round trip, so
        // edits made in place are detected; a reference comparison would see the same dictionary
        // and save nothing.
        var extraPropertiesComparer = new ValueComparer<Dictionary<string, object?>>(
            (a, b) => JsonSerializer.Serialize(a, (JsonSerializerOptions?)null) == JsonSerializer.Serialize(b, (JsonSerializerOptions?)null),
            d => JsonSerializer.Serialize(d, (JsonSerializerOptions?)null).GetHashCode(),
            d => JsonSerializer.Deserialize<Dictionary<string, object?>>(JsonSerializer.Serialize(d, (JsonSerializerOptions?)null), (JsonSerializerOptions?)null)!);

        // Owned types are skipped because they share their owner's table; ToList fixes the set
        // before the loop configures it.
        foreach (var entityType in builder.Model.GetEntityTypes().Where(t => !t.IsOwned()).ToList())
        {
            var entity = builder.Entity(entityType.ClrType);
            // Replace drops every occurrence of Entity in the name: AccountTypeEnumEntity becomes
            // the prefix plus AccountTypeEnum, and JournalEntity becomes the prefix plus Journal.
            entity.ToTable(GeneralLedgeDbProperties.DbTablePrefix + entityType.ClrType.Name.Replace("Entity", string.Empty),
                GeneralLedgeDbProperties.DbSchema);
            // Keys are never generated, so each Id must be set before insert; two rows left at
            // Guid.Empty would clash.
            entity.Property("Id").ValueGeneratedNever();

            if (typeof(IHasExtraProperties).IsAssignableFrom(entityType.ClrType))
            {
                // Stored as JSON text; values read back are JsonElement rather than their original
                // types, and a stored null comes back as an empty dictionary.
                entity.Property<Dictionary<string, object?>>("ExtraProperties")
                    .HasConversion(
                        d => JsonSerializer.Serialize(d, (JsonSerializerOptions?)null),
                        s => JsonSerializer.Deserialize<Dictionary<string, object?>>(s, (JsonSerializerOptions?)null) ?? new(),
                        extraPropertiesComparer);
            }
        }
    }
}
