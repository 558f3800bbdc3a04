/*
 * Data access for audit actions, adding a name lookup by id and the largest order number among
 * live actions.
 */
using System;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 审核动作（audit_action_info）的数据访问
    /// </summary>
    public class ActionInfoDal : TableDal<AuditActionInfo>, IActionInfo
    {
        public ActionInfoDal() : base("audit_action_info", "action_id") { }

        /// <summary>有效动作中最大的排序号，没有或为 0 时为 1</summary>
        public new int GetMaxOrderNo(string customerToken)
        {
            // nullif turns a maximum of 0 into NULL, and coalesce then gives 1. An empty set of
            // live rows and one holding only order_no 0 therefore both return 1.
            return Convert.ToInt32(DbHelper.Scalar(customerToken, "select coalesce(nullif(max(order_no), 0), 1) from audit_action_info where del_sign = 0"));
        }

        public string GetActionName(string customerToken, Guid action_id)
        {
            return Lookup(customerToken, "action_name", action_id);
        }
    }
}
