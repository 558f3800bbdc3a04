/*
 * Data access for flow types, each linking an audit type to a flow for one year, with an optional
 * filter and an order index. GetModelList is the base query: HasType takes its first row, and
 * GetAppropriateModelList narrows it against a resource string. CopyFlowType carries one year's
 * setup into another in a single insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 审核类型的年度流程（audit_flow_type）的数据访问
    /// </summary>
    public class FlowTypeDal : TableDal<AuditFlowType>, IFlowType
    {
        public FlowTypeDal() : base("audit_flow_type", "flow_type_id") { }

        /// <summary>该年度该类型的有效流程类型ID，没有时为 Guid.Empty</summary>
        public Guid HasType(string customerToken, int year, Guid type_id)
        {
            AuditFlowType model = GetModelList(customerToken, type_id, year).FirstOrDefault();
            // Takes the match with the lowest order_index. Returns Guid.Empty when the type has no
            // flow for that year.
            return model == null ? Guid.Empty : model.FlowTypeId;
        }

        /// <summary>有效流程类型中最小的年度加 1，没有时为今年</summary>
        public int GetMinYear(string customerToken)
        {
            object year = DbHelper.Scalar(customerToken, "select min(year_info) from audit_flow_type where del_sign = 0");
            // The result is the smallest year plus one, not the smallest year itself: with rows
            // for years Y and Y+1 it returns Y+1.
            return year == null ? DateTime.Now.Year : Convert.ToInt32(year) + 1;
        }

        /// <summary>该类型该年度的有效流程类型，按 order_index</summary>
        public List<AuditFlowType> GetModelList(string customerToken, Guid type_id, int year)
        {
            return ToList(DbHelper.Query(customerToken, "select * from audit_flow_type where type_id = @p0 and year_info = @p1 and del_sign = 0 order by order_index", type_id, year));
        }

        /// <summary>
        /// 筛选条件适合资源的流程类型：空条件适合一切资源，否则条件中每个 Name`value 对（以 ^ 分隔）都须在资源中
        /// </summary>
        public List<AuditFlowType> GetAppropriateModelList(string customerToken, Guid typeId, int year, string resource)
        {
            // The resource is split on ^ into a set. A null resource gives a set that holds only
            // the empty string.
            var pairs = new HashSet<string>((resource ?? "").Split('^'));
            // A flow type fits when its filter is empty or each ^-separated pair in it is in the
            // set. Filter a`1^b`2 fits resource a`1^b`2^c`3 but not a`1. The order_index order is
            // kept.
            return GetModelList(customerToken, typeId, year)
                .Where(f => string.IsNullOrEmpty(f.Filter) || f.Filter.Split('^').All(pairs.Contains)).ToList();
        }

        /// <summary>把上一年度的有效流程类型复制到当年度，只复制当年度还没有流程类型的审核类型</summary>
        public bool CopyFlowType(string customerToken, int iCurYear, int iPrevYear, string sCurUserName)
        {
            // not exists checks the target year separately for each type. A type that already has
            // any active row in iCurYear gets nothing copied. Copied rows get fresh ids and
            // sCurUserName as the adder.
            const string sql = "insert into audit_flow_type (flow_type_id, type_id, flow_id, year_info, filter, description, order_index, add_emp_id, add_date, del_sign)"
                + " select gen_random_uuid(), type_id, flow_id, @p0, filter, description, order_index, @p2, localtimestamp, 0 from audit_flow_type f"
                + " where f.year_info = @p1 and f.del_sign = 0"
                + " and not exists (select 1 from audit_flow_type c where c.type_id = f.type_id and c.year_info = @p0 and c.del_sign = 0)";
            return DbHelper.Execute(customerToken, sql, iCurYear, iPrevYear, sCurUserName) > 0;
        }
    }
}
