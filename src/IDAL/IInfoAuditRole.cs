/*
 * Declares data access for the link rows between a change-audit definition and a role
 * (AuditInfoAuditRole), identified by the pair infoid and roleid rather than by one key. Every
 * member takes a customer token first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 变更审核定义的角色的数据访问接口
    /// </summary>
    public interface IInfoAuditRole
    {
        bool Exists(string customerToken, Guid infoid, Guid roleid);
        bool Add(string customerToken, AuditInfoAuditRole model);
        bool Update(string customerToken, AuditInfoAuditRole model);
        bool Delete(string customerToken, Guid infoid, Guid roleid);
        bool DeleteList(string customerToken, string infoid, string roleidlist);
        bool DeleteList(string customerToken, Guid infoid, List<Guid> roleidlist);
        /// <summary>
        /// Takes role ids only, with no definition id, unlike the two overloads above.
        /// </summary>
        bool DeleteList(string customerToken, List<Guid> roleidlist);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
    }
}
