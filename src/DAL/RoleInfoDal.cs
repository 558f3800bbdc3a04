/*
 * Reads audit roles from audit_role_info, mapping the del_sign column onto the model's IsDeleted
 * property, and joins membership rows in audit_emp_role to find a user's roles or a filtered
 * member list with display names from people.
 */
using System;
using System.Data;
using System.Reflection;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 审核角色（audit_role_info）的数据访问；del_sign 对应模型的 IsDeleted
    /// </summary>
    public class RoleInfoDal : TableDal<AuditRoleInfo>, IRoleInfo
    {
        public RoleInfoDal() : base("audit_role_info", "role_id") { }

        protected override PropertyInfo PropertyFor(Type modelType, string column)
        {
            // The default mapping would look for a property named "delsign"; this override sends
            // that one column to IsDeleted, and only for AuditRoleInfo, so other model types keep
            // the default lookup.
            return column == "del_sign" && modelType == typeof(AuditRoleInfo) ? modelType.GetProperty("IsDeleted") : base.PropertyFor(modelType, column);
        }

        public string GetRoleName(string customerToken, Guid role_id)
        {
            return Lookup(customerToken, "role_name", role_id);
        }

        /// <summary>用户是有效成员的有效角色</summary>
        public DataTable GetAuditRole(string customerToken, string userName)
        {
            // Both the role and the membership row must have del_sign 0; a user who has a live
            // membership in a deleted role gets nothing for that role.
            const string sql = "select r.* from audit_role_info r where r.del_sign = 0"
                + " and exists (select 1 from audit_emp_role e where e.role_id = r.role_id and e.emp_id = @p0 and e.del_sign = 0) order by r.role_name";
            return DbHelper.Query(customerToken, sql, userName);
        }

        /// <summary>有效角色的有效成员及其姓名（emp_name），按角色名（null 为全部）与用户（null 为全部）筛选</summary>
        public DataTable GetAuditRoleData(string customerToken, string[] roleName, string userName)
        {
            // The left join keeps members that have no people row, with emp_name null. The text[]
            // and text casts let a null argument switch each filter off; for example, roleName
            // {"A","B"} keeps only roles named A or B.
            const string sql = "select r.role_id, r.role_name, e.emp_id, e.role_company_id, p.name as emp_name from audit_role_info r"
                + " join audit_emp_role e on e.role_id = r.role_id and e.del_sign = 0 left join people p on p.username = e.emp_id"
                + " where r.del_sign = 0 and (@p0::text[] is null or r.role_name = any(@p0)) and (@p1::text is null or e.emp_id = @p1) order by r.role_name, e.emp_id";
            return DbHelper.Query(customerToken, sql, roleName, userName);
        }
    }
}
