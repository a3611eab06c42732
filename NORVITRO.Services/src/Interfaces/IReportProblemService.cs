/*
 * Declares sending a problem report stamped with the problem time, optional event labels, and a
 * log-inclusion flag that defaults to true.
 */
using System;
using System.Threading.Tasks;
using NORVITRO.Services.Models;
using DorriVo.Entities;

namespace NORVITRO.Services.Interfaces
{
    public interface IReportProblemService
    {
        Task<ServiceResult<bool>> SendReport(ReportProblemModel reportProblem, DateTime problemDateTime, string eventCategory = null, string eventAction = null, bool includeVidyoLog = true);
    }
}
