/*
 * Contract for consultation records: keyed add, update, get and exists, the three GetList forms,
 * deletes by ID, by ID list or by project, and paged lists joined with other data for sorting,
 * searching and date filtering.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 会签的数据访问接口
    /// </summary>
    public interface IConsult
    {
        bool Exists(string customerToken, Guid consult_id);
        bool Add(string customerToken, AuditConsult model);
        bool Update(string customerToken, AuditConsult model);
        /// <summary>
        /// This Exists overload returns a Guid instead of a bool and takes a project, flow, role,
        /// step, step number and consulted person rather than a single key.
        /// </summary>
        Guid Exists(string customerToken, Guid proj_id, Guid flow_id, Guid role_id, Guid step_id, int step_num, string consult_emp_id);
        bool Delete(string customerToken, Guid consult_id);
        bool DeleteByProjID(string customerToken, Guid proj_id);
        bool DeleteList(string customerToken, string consult_idlist);
        AuditConsult GetModel(string customerToken, Guid consult_id);
        /// <summary>
        /// These three overloads have the same shapes as TableDal's GetList methods.
        /// </summary>
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        DataTable GetConsultJoinProjList(string customerToken, string strWhere, string sortField, string sortType, PageInfo pageInfo);
        DataTable GetConsultJoinList(string customerToken, string username, string auditType, DateTime startDate, DateTime endDate, string searchText, PageInfo pageInfo);
    }
}
