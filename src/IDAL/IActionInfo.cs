/*
 * Contract for audit action data access: keyed add, update, get and exists, three GetList forms
 * (raw condition, top N with order, paged), deletes that record the deleter, the highest order
 * number and a name lookup. Except for GetActionName, every signature matches a public TableDal
 * method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 审核动作的数据访问接口
    /// </summary>
    public interface IActionInfo
    {
        bool Exists(string customerToken, Guid action_id);
        bool Add(string customerToken, AuditActionInfo model);
        bool Update(string customerToken, AuditActionInfo model);
        AuditActionInfo GetModel(string customerToken, Guid action_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        bool Delete(string customerToken, Guid action_id, string del_emp_id);
        bool DeleteList(string customerToken, string idlist, string del_emp_id);
        int GetMaxOrderNo(string customerToken);
        string GetActionName(string customerToken, Guid action_id);
    }
}
