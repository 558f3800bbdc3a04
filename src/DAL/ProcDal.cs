/*
 * Data access for audit process records, one row per action on a project, including cancelled
 * submissions. History queries read the audit_history view for one employee and page through
 * DbHelper.Page, newest step_time first. Filter is shared with ConsultDal. It appends conditions
 * and their values to an argument list the caller has already started, so each parameter number
 * equals the value's list position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 审核过程（audit_proc）的数据访问
    /// </summary>
    public class ProcDal : TableDal<AuditProc>, IProc
    {
        private const string History = "select * from audit_history where step_emp_id = @p0";
        private const string Newest = "step_time desc";

        public ProcDal() : base("audit_proc", "proc_id", null) { }

        /// <summary>项目在该步骤的最大审核序号，没有时为 0</summary>
        public int GetMaxStepNum(string customerToken, Guid proj_id, Guid step_id)
        {
            // coalesce gives 0 when the project has no record for this step.
            return Convert.ToInt32(DbHelper.Scalar(customerToken, "select coalesce(max(step_num), 0) from audit_proc where proj_id = @p0 and step_id = @p1", proj_id, step_id));
        }

        /// <summary>该人审核过的项目中最小的年度，没有时为今年</summary>
        public int GetMinYear(string customerToken, string cur_emp_id)
        {
            object year = DbHelper.Scalar(customerToken, "select min(year_info) from audit_history where step_emp_id = @p0", cur_emp_id);
            // Unlike FlowTypeDal.GetMinYear, the smallest year is returned as it is, without
            // adding 1.
            return year == null ? DateTime.Now.Year : Convert.ToInt32(year);
        }

        /// <summary>撤销提交的过程记录：没有步骤，结果为退回</summary>
        public bool AddProcForCancel(string customerToken, Guid gProjID, string sCurUsername)
        {
            // No step is recorded here; the note and the Rearward result mark the row as a
            // cancelled submission.
            return Add(customerToken, new AuditProc
            {
                ProcId = Guid.NewGuid(),
                ProjId = gProjID,
                StepEmpId = sCurUsername,
                StepNote = "撤销提交",
                StepResult = (int)Constants.StepResult.Rearward,
                StepTime = DateTime.Now
            });
        }

        /// <summary>项目的审核过程，按时间</summary>
        public DataTable GetAuditResult(string customerToken, Guid projId)
        {
            return DbHelper.Query(customerToken, "select * from audit_proc where proj_id = @p0 order by step_time", projId);
        }

        /// <summary>该人的审核历史（含项目的列），加上调用方的条件，最新的在前</summary>
        public DataTable GetAuditHistory(string customerToken, string emp_id, string strWhere, PageInfo pageInfo)
        {
            // The caller's condition is bracketed and joined with and, so an or inside it still
            // applies only to this employee's rows.
            return DbHelper.Page(customerToken, History + (string.IsNullOrWhiteSpace(strWhere) ? "" : " and (" + DbHelper.Fragment(strWhere) + ")"), Newest, pageInfo, emp_id);
        }

        /// <summary>该人在该年度项目上结果为 step_result 的审核历史</summary>
        public DataTable GetAuditHistory(string customerToken, Constants.StepResult step_result, string emp_id, int year, PageInfo pageInfo)
        {
            // The parameters are fixed: employee as @p0, the result's int value as @p1 and the
            // year as @p2.
            return DbHelper.Page(customerToken, History + " and step_result = @p1 and year_info = @p2", Newest, pageInfo, emp_id, (int)step_result, year);
        }

        /// <summary>该人的审核历史：审核时间段（MinValue 为不限）、审核类型（逗号分隔，空为全部）、项目名包含、结果（0 为全部）</summary>
        public DataTable GetAuditHistory(string customerToken, string username, DateTime starDate, DateTime endDate, string auditType, string searchText, int audtiState, PageInfo pageInfo)
        {
            var args = new List<object> { username };
            string sql = History + Filter("step_time", starDate, endDate, auditType, searchText, args);
            // A value of 0 means any result. Otherwise the value is appended, and its number is
            // its list position: @p1 when Filter added nothing.
            if (audtiState != 0)
            {
                args.Add(audtiState);
                sql += " and step_result = @p" + (args.Count - 1);
            }
            return DbHelper.Page(customerToken, sql, Newest, pageInfo, args.ToArray());
        }

        /// <summary>
        /// 时间段（MinValue 为不限）、类型ID列表（空为全部）与项目名包含的条件；值加入 args
        /// </summary>
        internal static string Filter(string timeColumn, DateTime start, DateTime end, string typeIds, string searchText, List<object> args)
        {
            var sql = new StringBuilder();
            // Each condition is added only when it is set, using the index that Add returns. With
            // args holding only the username, a start date becomes @p1 and an end date @p2.
            if (start != DateTime.MinValue)
                sql.Append(" and " + timeColumn + " >= @p" + Add(args, start));
            if (end != DateTime.MinValue)
                sql.Append(" and " + timeColumn + " <= @p" + Add(args, end));
            // An empty or null list skips the type condition, and an id that is not a Guid makes
            // IdList throw.
            Guid[] types = DbHelper.IdList(typeIds);
            if (types.Length > 0)
                sql.Append(" and type_id = any(@p" + Add(args, types) + ")");
            // Only null or empty text skips the search; whitespace is matched literally.
            if (!string.IsNullOrEmpty(searchText))
                sql.Append(" and proj_name like '%' || @p" + Add(args, searchText) + " || '%'");
            return sql.ToString();
        }

        /// <summary>
        /// Returns the index of the value just added, which is the number its parameter takes.
        /// </summary>
        private static int Add(List<object> args, object value)
        {
            args.Add(value);
            return args.Count - 1;
        }
    }
}
