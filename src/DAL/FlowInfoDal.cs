/*
 * Data access for audit flows, adding lookups of a flow's name and of the action ids of its steps,
 * read from audit_step_info.
 */
using System;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 审核流程（audit_flow_info）的数据访问
    /// </summary>
    public class FlowInfoDal : TableDal<AuditFlowInfo>, IFlowInfo
    {
        public FlowInfoDal() : base("audit_flow_info", "flow_id") { }

        public string GetFlowName(string customerToken, Guid flow_id)
        {
            return Lookup(customerToken, "flow_name", flow_id);
        }

        /// <summary>流程各步骤的动作ID，按步骤顺序以 ',' 分隔；isAll 时包括已删除的步骤</summary>
        public string GetFlowActionIDs(string customerToken, Guid flow_id, bool isAll)
        {
            // string_agg joins the ids in step_order_no order. A flow with no matching steps gives
            // NULL, which becomes an empty string.
            return DbHelper.Scalar(customerToken, "select string_agg(action_id::text, ',' order by step_order_no) from audit_step_info where flow_id = @p0 and (@p1 or del_sign = 0)",
                flow_id, isAll) as string ?? "";
        }
    }
}
