/*
 * Declares data access for audit roles (AuditRoleInfo): add, update, delete and reads by role id,
 * a name lookup, and reads of the roles that apply to a user name. Every member takes a customer
 * token first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 审核角色的数据访问接口
    /// </summary>
    public interface IRoleInfo
    {
        bool Exists(string customerToken, Guid role_id);
        bool Add(string customerToken, AuditRoleInfo model);
        bool Update(string customerToken, AuditRoleInfo model);
        bool Delete(string customerToken, Guid role_id);
        bool DeleteList(string customerToken, string role_idlist);
        AuditRoleInfo GetModel(string customerToken, Guid role_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        string GetRoleName(string customerToken, Guid role_id);
        DataTable GetAuditRole(string customerToken, string userName);
        /// <summary>
        /// Takes an array of role names together with the user name, while the reads of a single
        /// role use the Guid role_id.
        /// </summary>
        DataTable GetAuditRoleData(string customerToken, string[] roleName, string userName);
    }
}
