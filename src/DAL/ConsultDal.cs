/*
 * Data access for consultations. Here the soft-delete column is sync_deleteflag, not del_sign. The
 * lookup and list methods consider only rows with sync_deleteflag 0, read the audit_consult_join
 * view to get project columns, and page through DbHelper.Page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 会签（audit_consult）的数据访问；sync_deleteflag 为删除标志
    /// </summary>
    public class ConsultDal : TableDal<AuditConsult>, IConsult
    {
        /// <summary>
        /// sync_deleteflag is passed to the base class as the flag column for this table.
        /// </summary>
        public ConsultDal() : base("audit_consult", "consult_id", "sync_deleteflag") { }

        /// <summary>符合这些键的有效会签的ID，没有时为 Guid.Empty</summary>
        public Guid Exists(string customerToken, Guid proj_id, Guid flow_id, Guid role_id, Guid step_id, int step_num, string consult_emp_id)
        {
            object id = DbHelper.Scalar(customerToken, "select consult_id from audit_consult where proj_id = @p0 and flow_id = @p1 and role_id = @p2 and step_id = @p3"
                + " and step_num = @p4 and consult_emp_id = @p5 and sync_deleteflag = 0 limit 1", proj_id, flow_id, role_id, step_id, step_num, consult_emp_id);
            // Scalar returns null when no row matches, which maps to Guid.Empty. With limit 1, a
            // repeated match still yields a single id.
            return id == null ? Guid.Empty : (Guid)id;
        }

        public bool DeleteByProjID(string customerToken, Guid proj_id)
        {
            return DeleteWhere(customerToken, "proj_id = @p0", null, proj_id) > 0;
        }

        /// <summary>有效会签（含项目的列），加上调用方的条件与排序</summary>
        public DataTable GetConsultJoinProjList(string customerToken, string strWhere, string sortField, string sortType, PageInfo pageInfo)
        {
            // The caller's condition is bracketed and joined with and, so an or inside it still
            // applies only to rows with sync_deleteflag 0. With no sort field the newest rows come
            // first; otherwise sortType is appended as given.
            return DbHelper.Page(customerToken, "select * from audit_consult_join where sync_deleteflag = 0" + (string.IsNullOrWhiteSpace(strWhere) ? "" : " and (" + DbHelper.Fragment(strWhere) + ")"),
                string.IsNullOrWhiteSpace(sortField) ? "add_date desc" : sortField + " " + sortType, pageInfo);
        }

        /// <summary>征询该人的有效会签（含项目的列）：发出时间段、审核类型、项目名包含</summary>
        public DataTable GetConsultJoinList(string customerToken, string username, string auditType, DateTime startDate, DateTime endDate, string searchText, PageInfo pageInfo)
        {
            // username takes @p0, and ProcDal.Filter appends to the same list, so the parameters
            // it adds are numbered from @p1.
            var args = new List<object> { username };
            string sql = "select * from audit_consult_join where consult_emp_id = @p0 and sync_deleteflag = 0" + ProcDal.Filter("add_date", startDate, endDate, auditType, searchText, args);
            return DbHelper.Page(customerToken, sql, "add_date desc", pageInfo, args.ToArray());
        }
    }
}
