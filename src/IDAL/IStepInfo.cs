/*
 * Declares data access for audit steps (AuditStepInfo), the stages of a flow, each with an action
 * and a role. Beside the usual writes and reads it walks a flow: first step, next and previous
 * step from a current one, and a test whether a step is the first. AddBatch writes a list at once
 * and returns an int, not a bool. Every member takes a customer token first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 审核步骤的数据访问接口
    /// </summary>
    public interface IStepInfo
    {
        bool Exists(string customerToken, Guid step_id);
        bool Add(string customerToken, AuditStepInfo model);
        bool Update(string customerToken, AuditStepInfo model);
        bool Delete(string customerToken, Guid step_id);
        bool DeleteList(string customerToken, string step_idlist);
        AuditStepInfo GetModel(string customerToken, Guid step_id);
        /// <summary>
        /// Finds a step by the pair flow and action instead of by step id.
        /// </summary>
        AuditStepInfo GetModel(string customerToken, Guid flow_id, Guid action_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        int AddBatch(string customerToken, List<AuditStepInfo> list);
        AuditStepInfo GetNextStep(string customerToken, Guid flow_id, Guid cur_step_id);
        /// <summary>
        /// Returns only the id, where GetNextStep above returns the whole model for the same flow
        /// and current step.
        /// </summary>
        Guid GetNextStepID(string customerToken, Guid flow_id, Guid cur_step_id);
        Guid GetPrevStepID(string customerToken, Guid flow_id, Guid cur_step_id);
        Guid GetFirstStepID(string customerToken, Guid flow_id);
        bool IsFirstStep(string customerToken, Guid flow_id, Guid step_id);
        Guid GetStepRoleID(string customerToken, Guid step_id);
        string GetStepName(string customerToken, Guid step_id);
        DataTable GetStepInfo(string customerToken, Guid proj_id, Guid flow_id, Guid step_id);
        AuditStepInfo GetFirstStep(string customerToken, Guid flowId);
        DataTable GetStepByAction(string customerToken, Guid proj_ID);
    }
}
