/*
 * Reads audit projects from audit_proj through the shared single-table base, and adds three
 * lookups: who can audit a project now, who has already passed it, and which live projects are
 * waiting for a person's consultation note. The current-reviewer query feeds the database function
 * audit_now_people with the project's stored step, role and company, so callers need supply only
 * the project ID. GetNextAuditPeopleList wraps that query, and GetPrevAuditPeopleList queries the
 * passed audit_proc rows; both flatten the first result column into a string array through
 * Strings.
 */
using System;
using System.Data;
using System.Linq;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 审核项目（audit_proj）的数据访问
    /// </summary>
    public class ProjDal : TableDal<AuditProj>, IProj
    {
        public ProjDal() : base("audit_proj", "proj_id") { }

        /// <summary>项目的全部列都在本表中，hasAll 不改变结果</summary>
        public AuditProj GetModel(string customerToken, Guid proj_id, bool hasAll)
        {
            // Delegates to the base key lookup, which does not filter on del_sign, so a deleted
            // project is still returned.
            return GetModel(customerToken, proj_id);
        }

        public string GetProjName(string customerToken, Guid proj_id)
        {
            return Lookup(customerToken, "proj_name", proj_id);
        }

        /// <summary>现在可以审核该项目当前步骤的人，按库中保存的步骤、角色和单位（第一列 emp_id）</summary>
        public DataTable GetNowPeople(string customerToken, AuditProj proj)
        {
            // Only proj.ProjId is read from the model; step, role and company come from the stored
            // row, so unsaved changes on the model have no effect. distinct removes a person that
            // the function returns more than once.
            return DbHelper.Query(customerToken, "select distinct n.emp_id from audit_proj p, audit_now_people(p.proj_id, p.step_id, p.role_id, p.company_id) n where p.proj_id = @p0 order by n.emp_id", proj.ProjId);
        }

        /// <summary>有效项目中该人被征询、还没有给出意见的</summary>
        public DataTable GetProjsToConsult(string customerToken, string emp_id)
        {
            // A consultation counts as pending when its note is null or empty, because coalesce
            // turns both into ''. Consult rows with sync_deleteflag not 0 and projects with
            // del_sign not 0 are left out, and the oldest projects by add_date come first.
            const string sql = "select p.* from audit_proj p where p.del_sign = 0 and exists (select 1 from audit_consult c where c.proj_id = p.proj_id"
                + " and c.consult_emp_id = @p0 and c.sync_deleteflag = 0 and coalesce(c.consult_note, '') = '') order by p.add_date";
            return DbHelper.Query(customerToken, sql, emp_id);
        }

        /// <summary>流程的各步骤及项目在各步骤的审核过程，is_current 标出当前步骤</summary>
        public DataTable GetAuditViewOfProj(string customerToken, Guid proj_id, Guid flow_id, Guid step_id)
        {
            // Guid.Empty goes in as the single-step filter and step_id as the step marked current,
            // so the rows cover the flow's steps rather than one step.
            return StepInfoDal.StepsWithProcs(customerToken, proj_id, flow_id, Guid.Empty, step_id);
        }

        /// <summary>现在可以审核该项目的人的ID</summary>
        public string[] GetNextAuditPeopleList(string customerToken, Guid proj_id)
        {
            return Strings(GetNowPeople(customerToken, new AuditProj { ProjId = proj_id }));
        }

        /// <summary>在该项目上审核通过过的人的ID</summary>
        public string[] GetPrevAuditPeopleList(string customerToken, Guid proj_id)
        {
            // The enum is cast to int so the parameter compares with the stored step_result;
            // distinct keeps one entry per person however many passes they made.
            return Strings(DbHelper.Query(customerToken, "select distinct step_emp_id from audit_proc where proj_id = @p0 and step_result = @p1", proj_id, (int)Constants.StepResult.Pass));
        }

        private static string[] Strings(DataTable table)
        {
            // Takes column 0 of each row; a NULL or non-string value becomes a null entry through
            // as, not an exception.
            return table.Rows.Cast<DataRow>().Select(r => r[0] as string).ToArray();
        }
    }
}
