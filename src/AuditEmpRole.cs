/*
 * A static business layer for employee-role assignments, where most methods hand their arguments,
 * customer token first, to one shared data-access object. The exceptions are DataTableToList,
 * which maps query rows to models; GetModelList and GetAllList, which build on other members here;
 * and GetListOfFrindlyData, which normalises its sort options before querying. Batch adding has
 * two forms, one taking a list of models and returning bool, the other taking a role id with an
 * array of employee ids and returning int.
 */
using TortaVia.NetTrmp.Common.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TortaVia.NetTrmp.Audit.BLL
{
    /// <summary>
    /// 业务逻辑类EmpRole 的摘要说明。
    /// </summary>
    public class AuditEmpRole
    {
        /// <summary>
        /// Created once through the generic factory keyed on IEmpRole, and shared by every static
        /// method, so the factory's choice of implementation applies to the whole class.
        /// </summary>
        private static readonly TortaVia.NetTrmp.Audit.IDAL.IEmpRole dal = TortaVia.NetTrmp.Audit.DALFactory.DataAccess.CreatDalInstace<TortaVia.NetTrmp.Audit.IDAL.IEmpRole>();
        /// <summary>
        /// Has no effect, because all members are static.
        /// </summary>
        public AuditEmpRole()
        { }
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public static bool Exists(string customerToken, Guid emp_role_id)
        {
            return dal.Exists(customerToken, emp_role_id);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditEmpRole model)
        {
            return dal.Add(customerToken, model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditEmpRole model)
        {
            return dal.Update(customerToken, model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public static bool Delete(string customerToken, Guid emp_role_id)
        {

            return dal.Delete(customerToken, emp_role_id);
        }
        /// <summary>
        /// 批量删除数据
        /// </summary>
        public static bool DeleteList(string customerToken, string emp_role_idlist)
        {
            // The id list is passed on as received, with no reformatting here.
            return dal.DeleteList(customerToken, emp_role_idlist);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.AuditEmpRole GetModel(string customerToken, Guid emp_role_id)
        {

            return dal.GetModel(customerToken, emp_role_id);
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static DataTable GetList(string customerToken, string strWhere)
        {
            return dal.GetList(customerToken, strWhere);
        }
        /// <summary>
        /// 获得前几行数据
        /// </summary>
        public static DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder)
        {
            return dal.GetList(customerToken, Top, strWhere, filedOrder);
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditEmpRole> GetModelList(string customerToken, string strWhere)
        {
            DataTable dt = dal.GetList(customerToken, strWhere);
            // Reads all matching rows through the unpaged GetList before converting them.
            return DataTableToList(dt);
        }
        /// <summary>
        /// 转换列表
        /// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditEmpRole> DataTableToList(DataTable dt)
        {
            // Produces one model per row, in row order, and an empty list when the table has no
            // rows. All nine columns read below must exist in the table, or the DataRow indexer
            // throws ArgumentException.
            List<TortaVia.NetTrmp.Audit.Model.AuditEmpRole> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditEmpRole>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                TortaVia.NetTrmp.Audit.Model.AuditEmpRole model;
                for (int n = 0; n < rowsCount; n++)
                {
                    model = new TortaVia.NetTrmp.Audit.Model.AuditEmpRole();
                    // DBNull.ToString gives the empty string, so NULL columns are skipped and keep
                    // the model's defaults. Text that is not a GUID makes the constructor throw
                    // FormatException, which aborts the whole list.
                    if (!string.IsNullOrEmpty(dt.Rows[n]["emp_role_id"].ToString()))
                    {
                        model.EmpRoleId = new Guid(dt.Rows[n]["emp_role_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["emp_id"].ToString()))
                    {
                        // emp_id and role_company_id are copied as plain strings with no GUID
                        // parsing, so any non-empty text is accepted.
                        model.EmpId = dt.Rows[n]["emp_id"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["role_id"].ToString()))
                    {
                        model.RoleId = new Guid(dt.Rows[n]["role_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["role_company_id"].ToString()))
                    {
                        model.RoleCompanyId = dt.Rows[n]["role_company_id"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["add_date"].ToString()))
                    {
                        // The date is formatted and reparsed with the current culture, so ToString
                        // and Parse must see the same culture for the value to survive.
                        model.AddDate = DateTime.Parse(dt.Rows[n]["add_date"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["add_emp_id"].ToString()))
                    {
                        model.AddEmpId = dt.Rows[n]["add_emp_id"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["modify_date"].ToString()))
                    {
                        model.ModifyDate = DateTime.Parse(dt.Rows[n]["modify_date"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["modify_emp_id"].ToString()))
                    {
                        model.ModifyEmpId = dt.Rows[n]["modify_emp_id"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["del_sign"].ToString()))
                    {
                        // Parsed as an int, so a stored 0 gives DelSign 0 and non-numeric text
                        // throws FormatException.
                        model.DelSign = int.Parse(dt.Rows[n]["del_sign"].ToString());
                    }
                    modelList.Add(model);
                }
            }
            return modelList;
        }

        /// <summary>
        /// 获得所有数据列表
        /// </summary>
        public static DataTable GetAllList(string customerToken)
        {
            // Delegates to the two-argument GetList with an empty filter string.
            return GetList(customerToken, string.Empty);
        }

        /// <summary>
        /// 获得查询分页数据
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="strWhere"></param>
        /// <param name="pageInfo"></param>
        /// <returns></returns>
        public static DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo)
        {
            return dal.GetList(customerToken, strWhere, pageInfo);
        }
        /// <summary>
        /// 获得角色员工列表
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="role_id"></param>
        /// <param name="emp_id"></param>
        /// <param name="emp_name"></param>
        /// <param name="company_id"></param>
        /// <param name="sortField"></param>
        /// <param name="sortType"></param>
        /// <param name="pageInfo"></param>
        /// <returns></returns>
        public static DataTable GetListOfFrindlyData(string customerToken, Guid role_id, string emp_id, string emp_name, string company_id, string sortField, string sortType, PageInfo pageInfo)
        {
            // sortField is checked in lowercase, but when it passes it is forwarded with its
            // original casing. For example, "EMP_NAME" passes and goes down as "EMP_NAME", while
            // "salary" is replaced by "add_date". A null sortField throws at ToLower, so callers
            // must pass a string.
            List<string> sortFieldList = new List<string>() { "emp_id", "emp_name", "emp_company", "add_emp_id", "modify_date", "modify_emp_id", "add_date" };
            if (!sortFieldList.Contains(sortField.ToLower()))
                sortField = "add_date";

            // Only a case-insensitive "asc" keeps ascending order, so "ASC" becomes "asc", while
            // "", "ascending" and "up" all become "desc". Like sortField, sortType must not be
            // null.
            sortType = sortType.ToLower() == "asc" ? "asc" : "desc";
            return dal.GetListOfFrindlyData(customerToken, role_id, emp_id, emp_name, company_id, sortField, sortType, pageInfo);
        }


        /// <summary>
        /// 新增角色员工集合
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static bool AddBatch(string customerToken, List<TortaVia.NetTrmp.Audit.Model.AuditEmpRole> list)
        {
            // This overload takes ready-built models and returns the data layer's bool result.
            return dal.AddBatch(customerToken, list);
        }
        /// <summary>
        /// This overload takes only a role, the adding employee and raw employee ids, and returns
        /// the data layer's int result instead of a bool.
        /// </summary>
        public static int AddBatch(string customerToken, Guid role_id, string add_emp_id, string[] emp_ids)
        {
            return dal.AddBatch(customerToken, role_id, add_emp_id, emp_ids);
        }
        /// <summary>
        /// 移除角色中的员工
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="role_id"></param>
        /// <param name="del_emp_id"></param>
        /// <param name="del_date"></param>
        /// <param name="empID"></param>
        /// <returns></returns>
        public static int DelRoleEmp(string customerToken, Guid role_id, string del_emp_id, DateTime del_date, params string[] empID)
        {
            // Because of params, callers can list one or several employee ids inline; if they list
            // none, an empty array is forwarded.
            return dal.DelRoleEmp(customerToken, role_id, del_emp_id, del_date, empID);
        }
        /// <summary>
        /// 根据角色，员工获取员工归属
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="role_id"></param>
        /// <param name="emp_id"></param>
        /// <returns></returns>
        public static string GetCompanyID(string customerToken, Guid role_id, string emp_id)
        {
            // Returns the data layer's string for this role and employee pair unchanged.
            return dal.GetCompanyID(customerToken, role_id, emp_id);
        }
        #endregion


        #region 新增
        /// <summary>
        /// 角色下是否有成员
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="role_id"></param>
        /// <param name="emp_id"></param>
        /// <param name="isAll"></param>
        /// <returns></returns>
        public static bool HasEmp(string customerToken, Guid role_id, string emp_id, bool isAll)
        {
            // isAll is forwarded as is; its effect is decided entirely in the data layer.
            return dal.HasEmp(customerToken, role_id, emp_id, isAll);
        }
        /// <summary>
        /// 在角色下是否能控制某部门
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="role_id"></param>
        /// <param name="emp_id"></param>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public static bool CanGovernCompanyUnderRole(string customerToken, Guid role_id, string emp_id, string company_id)
        {
            // The data-layer member is spelled CanCovernCompanyUnderRole, so search for that
            // spelling when following this call.
            return dal.CanCovernCompanyUnderRole(customerToken, role_id, emp_id, company_id);
        }
        /// <summary>
        /// 当员工本身归属部门变更时，同时变更相应角色的对应部门范围
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="role_id"></param>
        /// <param name="empID"></param>
        /// <param name="emp_company_id"></param>
        /// <returns></returns>
        public static bool UpdateEmpCompanyID(string customerToken, Guid role_id, string empID, string emp_company_id)
        {
            // Only forwards to the data layer; nothing here checks that the employee actually
            // holds the role before the update.
            return dal.UpdateEmpCompanyID(customerToken, role_id, empID, emp_company_id);
        }
        #endregion
    }
}
