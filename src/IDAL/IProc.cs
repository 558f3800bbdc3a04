/*
 * Declares data access for audit process records (AuditProc), each holding a step result for one
 * step of a project. Beside the usual writes and reads it gives the highest step number of a
 * project step, the earliest year for an employee, a project's audit result and audit history in
 * three filter forms. Every member takes a customer token first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 审核过程的数据访问接口
    /// </summary>
    public interface IProc
    {
        bool Exists(string customerToken, Guid proc_id);
        bool Add(string customerToken, AuditProc model);
        bool Update(string customerToken, AuditProc model);
        bool Delete(string customerToken, Guid proc_id);
        bool DeleteList(string customerToken, string proc_idlist);
        AuditProc GetModel(string customerToken, Guid proc_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        int GetMaxStepNum(string customerToken, Guid proj_id, Guid step_id);
        int GetMinYear(string customerToken, string cur_emp_id);
        bool AddProcForCancel(string customerToken, Guid gProjID, string sCurUsername);
        DataTable GetAuditResult(string customerToken, Guid projId);
        DataTable GetAuditHistory(string customerToken, string emp_id, string strWhere, PageInfo pageInfo);
        /// <summary>
        /// Filters history by a Constants.StepResult value; its codes are the ones
        /// AuditProc.StepResult stores as a plain int.
        /// </summary>
        DataTable GetAuditHistory(string customerToken, Constants.StepResult step_result, string emp_id, int year, PageInfo pageInfo);
        DataTable GetAuditHistory(string customerToken, string username, DateTime starDate, DateTime endDate, string auditType, string searchText, int audtiState, PageInfo pageInfo);
    }
}
