/*
 * Declares the domain contract for journals: fetch by id, an argument-driven filtered query, and
 * creation of one journal or a list. Creation and lookups return Results carrying the entities. A
 * status change is keyed by journal id and takes a JournalStatusEnum value, and it returns a plain
 * Task with no Result, so its outcome shows only through exceptions.
 */
using Melteria.Shared.Args.Common;
using Melteria.Shared.Domain;
using RenneVel.GeneralLedger.Args.Journal;
using RenneVel.GeneralLedger.JournalType;
using FluentResults;
using Med.Shared.Responses;
using Melteria.Shared.Stores;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using RenneVel.GeneralLedger.ChartOfAccount;
using RenneVel.GeneralLedger.Account;


namespace RenneVel.GeneralLedger.Journal;


public interface IJournalManager : IDomainService
{
    Task<Result<JournalEntity>> GetAsync(Guid id);
    Task<Result<IQueryable<JournalEntity>>> CreateFilteredQuery(JournalCreateFilteredQueryArgs args);
    Task<Result<JournalEntity>> CreateAsync(JournalEntity entity);
    Task<Result<List<JournalEntity>>> CreateListAsync(List<JournalEntity> entityList);
    Task ChangeStatusAsync(Guid id,JournalStatusEnum status);

}
