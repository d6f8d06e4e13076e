/*
 * Describes the OvertimeType repository contract, combining plain lookups with queries that take a
 * nullable from and to time pair and return either a flag or a matching OvertimeType.
 */
using DAL.Workflow.Entities.BasicData;
using DALTATO.ArchitectureBase.IRepositories;
using System;
using System.Collections.Generic;

using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories.BasicData
{
    public interface IOverTimeTypeRepo : IDisposable, IDomainRepository<OvertimeType>
    {
        IEnumerable<OvertimeType> GetAll();
        OvertimeType GetById(int id);


        /// <summary>
        /// Implementations must assign timeEvening before returning, so callers get two nullable
        /// TimeSpan results from one call.
        /// </summary>
        TimeSpan? GetTimeMorning(TimeSpan? timeFrom, TimeSpan? timeTo, out TimeSpan? timeEvening);

        bool CheckFromAndToTimeMorning(TimeSpan? timeFrom, TimeSpan? timeTo);

        /// <summary>
        /// fromEvening2TOEvening1 is an out flag that must be set alongside the boolean result.
        /// </summary>
        bool CheckFromAndToTimeEvening(TimeSpan? timeFrom, TimeSpan? timeTo, out bool fromEvening2TOEvening1);

        OvertimeType GetOvertimeTypeByHour(TimeSpan? timeFrom, TimeSpan? timeTo);

        OvertimeType GetOvertimeTypeOpenLawMorning(TimeSpan? timeFrom, TimeSpan? timeTo);

        OvertimeType GetOvertimeTypeOpenLawEvening(TimeSpan? timeFrom, TimeSpan? timeTo);

        OvertimeType GetOvertimeTypeOpenLaw(TimeSpan? timeFrom, TimeSpan? timeTo);

    }
}
