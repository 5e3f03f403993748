/*
 * Declares the read side of the ledger domain contract: fetch one ledger by id, or build a
 * filtered ledger query from arguments, each wrapped in a Result.
 */
using RenneVel.GeneralLedger.Account;
using RenneVel.GeneralLedger.Args.Account;
using RenneVel.GeneralLedger.Args.Ledger;
using RenneVel.GeneralLedger.Journal;
using FluentResults;
using Med.Shared.Responses;
using Melteria.Shared.Domain;
using Microsoft.Extensions.Logging;
using Volo.Abp.Domain.Services;

namespace RenneVel.GeneralLedger.Ledger;


public interface ILedgerManager : IDomainService
{
    Task<Result<LedgerEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<LedgerEntity>>> CreateFilteredQuery(LedgerCreateFilteredQueryArgs args);
}
