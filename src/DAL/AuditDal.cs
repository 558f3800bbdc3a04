/*
 * Answers audit queries that span several tables: which projects a person can act on now, type and
 * flow listings, and writing the final result into the caller's resource table.
 */
using System;
using System.Data;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 审核的数据访问
    /// </summary>
    public class AuditDal : IAudit
    {
        private const string ToAudit = "select p.* from audit_proj p where p.del_sign = 0 and p.step_id is not null"
            + " and @p0 in (select emp_id from audit_now_people(p.proj_id, p.step_id, p.role_id, p.company_id))";

        /// <summary>该人现在可以审核的项目数</summary>
        public int GetCountToAudit(string customerToken, string emp_id)
        {
            return Convert.ToInt32(DbHelper.Scalar(customerToken, "select count(*) from (" + ToAudit + ") t", emp_id));
        }

        /// <summary>该人现在可以审核的项目</summary>
        public DataTable GetToAuditList(string customerToken, string emp_id)
        {
            return DbHelper.Query(customerToken, ToAudit + " order by p.add_date", emp_id);
        }

        /// <summary>审核类型及其该年度的流程（配置日期不晚于 config_date，MinValue 为不限）</summary>
        public DataTable GetFlowInfoOfAuditType(string customerToken, int year, string type_name, DateTime config_date, PageInfo pageInfo)
        {
            return TypeInfoDal.TypesWithFlows(customerToken, type_name, year, config_date, pageInfo);
        }

        /// <summary>更新资源表的审核列；表名与列名来自审核项目</summary>
        public bool SetProjAuditResult(string customerToken, string tableName, string keyName, Guid projId, string auditName, int result)
        {
            // Table and column names are concatenated into the SQL, and only result and projId are
            // bound. Returns true when at least one row matched the key.
            return DbHelper.Execute(customerToken, "update " + tableName + " set " + auditName + " = @p0 where " + keyName + " = @p1", result, projId) > 0;
        }
    }
}
