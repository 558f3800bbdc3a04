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

        public string GetActionName(string customerToken, Guid action_id)
        {
            return Lookup(customerToken, "action_name", action_id);
        }
    }
}
