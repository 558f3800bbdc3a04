/*
 * Accesses audit types in audit_type_info by the GUID key and by the integer u_type_id. The int
 * overloads pick one row, preferring live ones, and Exists, Delete and GetTypeID build on them.
 * Two further queries join audit_flow_type: a paged list of live types with that year's flow
 * assignments, and the live steps of a type's flows for a year.
 */
using System;
using System.Data;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 审核类型（audit_type_info）的数据访问
    /// </summary>
    public class TypeInfoDal : TableDal<AuditTypeInfo>, ITypeInfo
    {
        public TypeInfoDal() : base("audit_type_info", "type_id") { }

        public bool Exists(string customerToken, int u_type_id)
        {
            // Follows GetModel, so a type whose rows with this u_type_id are all deleted still
            // counts as existing.
            return GetModel(customerToken, u_type_id) != null;
        }

        /// <summary>按类型编号取类型，有效行优先</summary>
        public AuditTypeInfo GetModel(string customerToken, int u_type_id)
        {
            // Sorting on del_sign puts a live row first, and a deleted row is returned only when
            // no live one exists.
            return First(DbHelper.Query(customerToken, "select * from audit_type_info where u_type_id = @p0 order by del_sign limit 1", u_type_id));
        }

        public bool Delete(string customerToken, int u_type_id, string del_emp_id)
        {
            // The condition matches on u_type_id, so every row carrying that number is flagged,
            // while GetModel reads only one of them.
            return DeleteWhere(customerToken, "u_type_id = @p0", del_emp_id, u_type_id) > 0;
        }

        public Guid GetTypeID(string customerToken, int u_type_id)
        {
            AuditTypeInfo model = GetModel(customerToken, u_type_id);
            return model == null ? Guid.Empty : model.TypeId;
        }

        public string GetTypeName(string customerToken, Guid type_id)
        {
            return Lookup(customerToken, "type_name", type_id);
        }

        /// <summary>有效的审核类型（名称包含 typeName）及其该年度的流程</summary>
        public DataTable GetList(string customerToken, string typeName, int year, PageInfo pageInfo)
        {
            // Passes DateTime.MinValue as the configuration date.
            return TypesWithFlows(customerToken, typeName, year, DateTime.MinValue, pageInfo);
        }

        /// <summary>
        /// 有效的审核类型（名称包含 typeName）及其该年度的有效流程（配置日期不晚于 configDate，MinValue 为不限）
        /// </summary>
        internal static DataTable TypesWithFlows(string customerToken, string typeName, int year, DateTime configDate, PageInfo pageInfo)
        {
            // Left joins keep types with no flow for the year, leaving the flow columns null, and
            // a type with several assignments appears once per assignment. A typeName of "" makes
            // the pattern '%%', which matches every non-null name.
            const string sql = "select t.*, ft.flow_type_id, ft.flow_id, ft.add_date as config_date, f.flow_name from audit_type_info t"
                + " left join audit_flow_type ft on ft.type_id = t.type_id and ft.year_info = @p1 and ft.del_sign = 0 and (@p2::timestamp is null or ft.add_date <= @p2)"
                + " left join audit_flow_info f on f.flow_id = ft.flow_id"
                + " where t.del_sign = 0 and t.type_name like '%' || @p0 || '%'";
            // Parameters are positional: typeName (null turned into "") is @p0, year is @p1 and
            // configDate is @p2; the third argument gives the columns handed to Page.
            return DbHelper.Page(customerToken, sql, "u_type_id, type_name, order_index", pageInfo, typeName ?? "", year, configDate);
        }

        /// <summary>该类型该年度流程的有效步骤，按流程顺序、步骤顺序</summary>
        public DataTable GetAuditStepByType(string customerToken, Guid auditTypeId, int yearInfo)
        {
            // Rows are ordered by the assignment's order_index first, so steps from several flows
            // assigned to the same type and year come grouped by flow.
            const string sql = "select s.*, ft.flow_type_id, ft.order_index, a.action_name, r.role_name from audit_flow_type ft"
                + " join audit_step_info s on s.flow_id = ft.flow_id and s.del_sign = 0"
                + " left join audit_action_info a on a.action_id = s.action_id left join audit_role_info r on r.role_id = s.role_id"
                + " where ft.type_id = @p0 and ft.year_info = @p1 and ft.del_sign = 0 order by ft.order_index, s.step_order_no";
            return DbHelper.Query(customerToken, sql, auditTypeId, yearInfo);
        }
    }
}
