/*
 * Contract for audit flow access. Apart from GetFlowName and GetFlowActionIDs, every member
 * matches a public TableDal method signature, including both DeleteList forms and GetMaxOrderNo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 审核流程的数据访问接口
    /// </summary>
    public interface IFlowInfo
    {
        bool Exists(string customerToken, Guid flow_id);
        bool Add(string customerToken, AuditFlowInfo model);
        bool Update(string customerToken, AuditFlowInfo model);
        bool Delete(string customerToken, Guid flow_id);
        bool DeleteList(string customerToken, string idList);
        bool DeleteList(string customerToken, string idList, string del_emp_id);
        AuditFlowInfo GetModel(string customerToken, Guid flow_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        string GetFlowName(string customerToken, Guid flow_id);
        int GetMaxOrderNo(string customerToken);
        /// <summary>
        /// Returns a single string rather than a collection, with isAll as its only option.
        /// </summary>
        string GetFlowActionIDs(string customerToken, Guid flow_id, bool isAll);
    }
}
