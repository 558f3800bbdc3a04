/*
 * Data access for role membership. Each member row carries the company whose range that member
 * covers within the role. Adding, listing and checking work on rows with del_sign 0, and removal
 * sets del_sign to 1 instead of deleting the row. Names come from left joins on people and
 * company, so a member without those rows still appears, with null names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 角色成员（audit_emp_role）的数据访问
    /// </summary>
    public class EmpRoleDal : TableDal<AuditEmpRole>, IEmpRole
    {
        public EmpRoleDal() : base("audit_emp_role", "emp_role_id") { }

        /// <summary>
        /// 角色的有效成员及其姓名（emp_name）与机构名称（emp_company）；按工号、姓名包含，机构ID相同（空为全部）筛选，排序并分页
        /// </summary>
        public DataTable GetListOfFrindlyData(string customerToken, Guid role_id, string emp_id, string emp_name, string company_id, string sortField, string sortType, PageInfo pageInfo)
        {
            // Empty filter strings match everything. like '%' || '' || '%' accepts any value,
            // coalesce lets members without a people row pass an empty name filter, and @p3 = ''
            // turns the company filter off.
            const string sql = "select e.*, p.name as emp_name, c.company_name as emp_company from audit_emp_role e"
                + " left join people p on p.username = e.emp_id left join company c on c.company_id = e.role_company_id"
                + " where e.role_id = @p0 and e.del_sign = 0 and e.emp_id like '%' || @p1 || '%' and coalesce(p.name, '') like '%' || @p2 || '%'"
                + " and (@p3 = '' or e.role_company_id = @p3)";
            // Nulls are bound as empty strings so that the empty-string checks above apply. When
            // both sort arguments are empty, only a space remains, and Page treats that as no
            // order.
            return DbHelper.Page(customerToken, sql, sortField + " " + sortType, pageInfo, role_id, emp_id ?? "", emp_name ?? "", company_id ?? "");
        }

        public bool AddBatch(string customerToken, List<AuditEmpRole> list)
        {
            // All stops at the first Add that returns false. Rows added before it stay inserted,
            // and later ones are not tried.
            return list.All(model => Add(customerToken, model));
        }

        /// <summary>把还不是角色有效成员的人加入角色，机构为其本人的机构；返回加入的人数</summary>
        public int AddBatch(string customerToken, Guid role_id, string add_emp_id, string[] emp_ids)
        {
            // distinct removes repeated ids from the array, and not exists skips people who are
            // already active members. Calling again with the same list therefore adds nobody. An
            // id with no people row is added with a null company.
            const string sql = "insert into audit_emp_role (emp_role_id, role_id, emp_id, role_company_id, add_emp_id, add_date, del_sign)"
                + " select gen_random_uuid(), @p0, u.id, p.company_id, @p1, localtimestamp, 0 from (select distinct unnest(@p2::text[]) as id) u"
                + " left join people p on p.username = u.id"
                + " where not exists (select 1 from audit_emp_role e where e.role_id = @p0 and e.emp_id = u.id and e.del_sign = 0)";
            return DbHelper.Execute(customerToken, sql, role_id, add_emp_id, emp_ids);
        }

        /// <summary>把角色中这些人标为删除；返回人数</summary>
        public int DelRoleEmp(string customerToken, Guid role_id, string del_emp_id, DateTime del_date, params string[] empID)
        {
            // Only active rows are changed and counted. Ids in the array that are already deleted
            // are left as they are.
            return DbHelper.Execute(customerToken, "update audit_emp_role set del_sign = 1, modify_emp_id = @p1, modify_date = @p2 where role_id = @p0 and emp_id = any(@p3) and del_sign = 0",
                role_id, del_emp_id, del_date, empID);
        }

        /// <summary>有效成员在角色中的机构ID</summary>
        public string GetCompanyID(string customerToken, Guid role_id, string emp_id)
        {
            return DbHelper.Scalar(customerToken, "select role_company_id from audit_emp_role where role_id = @p0 and emp_id = @p1 and del_sign = 0 limit 1", role_id, emp_id) as string;
        }

        /// <summary>是角色的有效成员（isAll 时已删除的也算）</summary>
        public bool HasEmp(string customerToken, Guid role_id, string emp_id, bool isAll)
        {
            // With @p2 true, deleted rows count as well; with false, only rows with del_sign 0
            // count.
            return Convert.ToInt32(DbHelper.Scalar(customerToken, "select count(*) from audit_emp_role where role_id = @p0 and emp_id = @p1 and (@p2 or del_sign = 0)", role_id, emp_id, isAll)) > 0;
        }

        /// <summary>是角色中机构范围覆盖该机构的有效成员</summary>
        public bool CanCovernCompanyUnderRole(string customerToken, Guid role_id, string emp_id, string company_id)
        {
            // The cast gives the company parameter a text type for the = and like comparisons that
            // Covers builds.
            return Convert.ToInt32(DbHelper.Scalar(customerToken, "select count(*) from audit_emp_role where role_id = @p0 and emp_id = @p1 and del_sign = 0 and "
                + DbHelper.Covers("role_company_id", "@p2::text"), role_id, emp_id, company_id)) > 0;
        }

        public bool UpdateEmpCompanyID(string customerToken, Guid role_id, string empID, string emp_company_id)
        {
            return DbHelper.Execute(customerToken, "update audit_emp_role set role_company_id = @p2 where role_id = @p0 and emp_id = @p1 and del_sign = 0", role_id, empID, emp_company_id) > 0;
        }
    }
}
