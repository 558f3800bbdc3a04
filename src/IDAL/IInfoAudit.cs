/*
 * Declares data access for change-audit definitions (AuditInfoAudit) keyed by info_id: add,
 * update, delete, reads as a model or DataTable, and a separate read of a definition's roles.
 * Every member takes a customer token first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 变更审核定义的数据访问接口
    /// </summary>
    public interface IInfoAudit
    {
        bool Exists(string customerToken, Guid info_id);
        bool Add(string customerToken, AuditInfoAudit model);
        bool Update(string customerToken, AuditInfoAudit model);
        bool Delete(string customerToken, Guid info_id);
        bool DeleteList(string customerToken, string info_idlist);
        AuditInfoAudit GetModel(string customerToken, Guid info_id);
        /// <summary>
        /// Returns AuditInfoAuditRole items, the same type that AuditInfoAudit.listRoles holds.
        /// </summary>
        List<AuditInfoAuditRole> GetRoleList(string customerToken, Guid info_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
    }
}
