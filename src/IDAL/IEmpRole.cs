/*
 * Contract for role membership rows: keyed add, update, get, exists and delete, lists, a paged
 * list with display data filtered by role, person, name and company, two batch adds, and removal
 * of members with deleter and date. It also covers the company lookup, HasEmp,
 * CanCovernCompanyUnderRole and changing a member's company.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 角色成员的数据访问接口
    /// </summary>
    public interface IEmpRole
    {
        bool Exists(string customerToken, Guid emp_role_id);
        bool Add(string customerToken, AuditEmpRole model);
        bool Update(string customerToken, AuditEmpRole model);
        bool Delete(string customerToken, Guid emp_role_id);
        bool DeleteList(string customerToken, string emp_role_idlist);
        AuditEmpRole GetModel(string customerToken, Guid emp_role_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        DataTable GetListOfFrindlyData(string customerToken, Guid role_id, string emp_id, string emp_name, string company_id, string sortField, string sortType, PageInfo pageInfo);
        /// <summary>
        /// The two AddBatch overloads return different kinds of result: the list form gives a bool,
        /// and the role-plus-IDs form gives an int.
        /// </summary>
        bool AddBatch(string customerToken, List<AuditEmpRole> list);
        int AddBatch(string customerToken, Guid role_id, string add_emp_id, string[] emp_ids);
        /// <summary>
        /// empID is a params array, so one or several person IDs can follow the date.
        /// </summary>
        int DelRoleEmp(string customerToken, Guid role_id, string del_emp_id, DateTime del_date, params string[] empID);
        string GetCompanyID(string customerToken, Guid role_id, string emp_id);
        bool HasEmp(string customerToken, Guid role_id, string emp_id, bool isAll);
        bool CanCovernCompanyUnderRole(string customerToken, Guid role_id, string emp_id, string company_id);
        bool UpdateEmpCompanyID(string customerToken, Guid role_id, string empID, string emp_company_id);
    }
}
