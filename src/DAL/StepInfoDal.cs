/*
 * Navigates a flow's audit steps in audit_step_info, where the order is step_order_no among rows
 * with del_sign 0. Next and previous come from one query builder, Neighbour, which compares
 * against the current step's order number. The ID variants turn a missing step into Guid.Empty
 * through IdOf, and IsFirstStep builds on GetFirstStepID. StepsWithProcs is internal and shared
 * with ProjDal: it lists steps with their action name, role name and the project's audit_proc
 * rows, and flags one step as current.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 审核步骤（audit_step_info）的数据访问。流程的顺序为有效步骤的 step_order_no。
    /// </summary>
    public class StepInfoDal : TableDal<AuditStepInfo>, IStepInfo
    {
        public StepInfoDal() : base("audit_step_info", "step_id") { }

        /// <summary>流程中该动作的步骤，有效行优先</summary>
        public AuditStepInfo GetModel(string customerToken, Guid flow_id, Guid action_id)
        {
            // Sorting on del_sign first puts a live row (0) ahead of deleted ones, so a deleted
            // step comes back only when no live step has this action; among ties the lowest
            // step_order_no wins.
            return First(DbHelper.Query(customerToken, "select * from audit_step_info where flow_id = @p0 and action_id = @p1 order by del_sign, step_order_no limit 1", flow_id, action_id));
        }

        public int AddBatch(string customerToken, List<AuditStepInfo> list)
        {
            // Each model goes through its own Add call and connection, with no shared transaction.
            // The count covers the adds that reported a row, and an exception in one Add stops the
            // loop with the earlier rows already inserted.
            return list.Count(model => Add(customerToken, model));
        }

        /// <summary>当前步骤之后（after 为 true）或之前的有效步骤；当前步骤已删除时仍按其顺序号</summary>
        private AuditStepInfo Neighbour(string customerToken, Guid flow_id, Guid cur_step_id, bool after)
        {
            // The subquery reads the current step's order number without a del_sign filter, so a
            // deleted current step still positions the search. The comparison and the sort flip
            // together: with live orders 1, 2 and 4 and current order 2, "after" gives 4 and
            // "before" gives 1. An unknown cur_step_id makes the subquery null, no row matches,
            // and First returns null.
            string sql = "select * from audit_step_info where flow_id = @p0 and del_sign = 0 and step_order_no " + (after ? ">" : "<")
                + " (select step_order_no from audit_step_info where step_id = @p1) order by step_order_no " + (after ? "" : "desc") + " limit 1";
            return First(DbHelper.Query(customerToken, sql, flow_id, cur_step_id));
        }

        private static Guid IdOf(AuditStepInfo step)
        {
            // Guid.Empty stands for "no such step" in every ID-returning method here.
            return step == null ? Guid.Empty : step.StepId;
        }

        public AuditStepInfo GetNextStep(string customerToken, Guid flow_id, Guid cur_step_id)
        {
            return Neighbour(customerToken, flow_id, cur_step_id, true);
        }

        public Guid GetNextStepID(string customerToken, Guid flow_id, Guid cur_step_id)
        {
            return IdOf(GetNextStep(customerToken, flow_id, cur_step_id));
        }

        public Guid GetPrevStepID(string customerToken, Guid flow_id, Guid cur_step_id)
        {
            return IdOf(Neighbour(customerToken, flow_id, cur_step_id, false));
        }

        public AuditStepInfo GetFirstStep(string customerToken, Guid flowId)
        {
            // The lowest live step_order_no, or null when the flow has no live steps.
            return First(DbHelper.Query(customerToken, "select * from audit_step_info where flow_id = @p0 and del_sign = 0 order by step_order_no limit 1", flowId));
        }

        public Guid GetFirstStepID(string customerToken, Guid flow_id)
        {
            return IdOf(GetFirstStep(customerToken, flow_id));
        }

        public bool IsFirstStep(string customerToken, Guid flow_id, Guid step_id)
        {
            // Guid.Empty is rejected first because GetFirstStepID also returns Guid.Empty for a
            // flow with no live steps, and an empty ID would otherwise count as the first step.
            return step_id != Guid.Empty && GetFirstStepID(customerToken, flow_id) == step_id;
        }

        public Guid GetStepRoleID(string customerToken, Guid step_id)
        {
            // This is the base key lookup, which ignores del_sign, so a deleted step still yields
            // its role.
            AuditStepInfo step = GetModel(customerToken, step_id);
            return step == null ? Guid.Empty : step.RoleId;
        }

        /// <summary>步骤的名称：其动作的名称</summary>
        public string GetStepName(string customerToken, Guid step_id)
        {
            // Gives null when the step or its action row is missing or action_name is not text.
            return DbHelper.Scalar(customerToken, "select a.action_name from audit_step_info s join audit_action_info a on a.action_id = s.action_id where s.step_id = @p0", step_id) as string;
        }

        /// <summary>项目在该步骤的信息：步骤、动作名、角色名及该步骤的审核过程</summary>
        public DataTable GetStepInfo(string customerToken, Guid proj_id, Guid flow_id, Guid step_id)
        {
            // The same ID serves as both the filter and the current step, so every returned row
            // belongs to that step and has is_current true.
            return StepsWithProcs(customerToken, proj_id, flow_id, step_id, step_id);
        }

        /// <summary>
        /// 流程的有效步骤（only 不为空时只取该步骤）及项目在各步骤的审核过程；is_current 标出 current 步骤
        /// </summary>
        internal static DataTable StepsWithProcs(string customerToken, Guid proj_id, Guid flow_id, Guid only, Guid current)
        {
            // Left joins keep steps that have no action, role or process rows. A step with several
            // audit_proc rows for the project appears once per row, ordered by step_time inside
            // the step. is_current compares each step with @p3 and so is independent of the @p2
            // filter.
            const string sql = "select s.step_id, s.step_order_no, s.step_repeat_no, s.isauto, s.role_id, a.action_name, r.role_name, s.step_id = @p3 as is_current,"
                + " c.proc_id, c.step_emp_id, c.step_company_id, c.step_result, c.step_note, c.step_time from audit_step_info s"
                + " left join audit_action_info a on a.action_id = s.action_id left join audit_role_info r on r.role_id = s.role_id"
                + " left join audit_proc c on c.step_id = s.step_id and c.proj_id = @p0"
                + " where s.flow_id = @p1 and s.del_sign = 0 and (@p2::uuid is null or s.step_id = @p2) order by s.step_order_no, c.step_time";
            return DbHelper.Query(customerToken, sql, proj_id, flow_id, only, current);
        }

        /// <summary>项目所在流程的有效步骤及其动作名，按步骤顺序</summary>
        public DataTable GetStepByAction(string customerToken, Guid proj_ID)
        {
            // Starts from the project row, so an unknown proj_ID gives an empty table rather than
            // all steps.
            const string sql = "select s.*, a.action_name from audit_proj p join audit_step_info s on s.flow_id = p.flow_id and s.del_sign = 0"
                + " left join audit_action_info a on a.action_id = s.action_id where p.proj_id = @p0 order by s.step_order_no";
            return DbHelper.Query(customerToken, sql, proj_ID);
        }
    }
}
