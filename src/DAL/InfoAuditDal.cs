/*
 * Data access for change-audit definitions and the roles attached to them. The role table's key is
 * the pair info_id and role_id, so InfoAuditRoleDal adds operations that take both ids, or a list
 * of role ids. Both classes map rows to models with ToModel.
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
    /// 变更审核定义（audit_info_audit）的数据访问
    /// </summary>
    public class InfoAuditDal : TableDal<AuditInfoAudit>, IInfoAudit
    {
        public InfoAuditDal() : base("audit_info_audit", "info_id") { }

        public List<AuditInfoAuditRole> GetRoleList(string customerToken, Guid info_id)
        {
            // Reads every role row for the definition, with no delete-flag check.
            return DbHelper.Query(customerToken, "select * from audit_info_audit_role where info_id = @p0", info_id).Rows.Cast<DataRow>().Select(ToModel<AuditInfoAuditRole>).ToList();
        }
    }

    /// <summary>
    /// 变更审核定义的角色（audit_info_audit_role，主键为 info_id 与 role_id）的数据访问
    /// </summary>
    public class InfoAuditRoleDal : TableDal<AuditInfoAuditRole>, IInfoAuditRole
    {
        /// <summary>
        /// Only info_id is given as the key column, and null as the flag column. The methods below
        /// filter on both ids themselves.
        /// </summary>
        public InfoAuditRoleDal() : base("audit_info_audit_role", "info_id", null) { }

        public bool Exists(string customerToken, Guid infoid, Guid roleid)
        {
            return Convert.ToInt32(DbHelper.Scalar(customerToken, "select count(*) from audit_info_audit_role where info_id = @p0 and role_id = @p1", infoid, roleid)) > 0;
        }

        /// <summary>两列都是主键，没有可改的列：行存在即为成功</summary>
        public override bool Update(string customerToken, AuditInfoAuditRole model)
        {
            // Returns whether the pair exists; nothing is written.
            return Exists(customerToken, model.InfoId, model.RoleId);
        }

        public bool Delete(string customerToken, Guid infoid, Guid roleid)
        {
            return DeleteWhere(customerToken, "info_id = @p0 and role_id = @p1", null, infoid, roleid) > 0;
        }

        public new bool DeleteList(string customerToken, string infoid, string roleidlist)
        {
            // Parses infoid as one Guid and roleidlist through DbHelper.IdList. A malformed id
            // throws FormatException.
            return DeleteList(customerToken, Guid.Parse(infoid), DbHelper.IdList(roleidlist).ToList());
        }

        public bool DeleteList(string customerToken, Guid infoid, List<Guid> roleidlist)
        {
            // Removes only the listed roles of this definition. Returns true when at least one row
            // was removed.
            return DeleteWhere(customerToken, "info_id = @p0 and role_id = any(@p1)", null, infoid, roleidlist.ToArray()) > 0;
        }

        public bool DeleteList(string customerToken, List<Guid> roleidlist)
        {
            // With no info id, the listed roles are removed from every definition.
            return DeleteWhere(customerToken, "role_id = any(@p0)", null, roleidlist.ToArray()) > 0;
        }
    }
}
