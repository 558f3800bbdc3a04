/*
 * A static business layer for consult records, where nearly every method hands its arguments,
 * customer token first, to one shared data-access object and returns that object's result
 * unchanged. The only logic of its own is in GetModelList and DataTableToList, which turn query
 * rows into typed models, and in GetAllList, which reuses the filtered GetList with an empty
 * filter. The static data-access instance is the only state, and nothing here requires calls in a
 * particular order.
 */
using TortaVia.NetTrmp.Common.Model;
using System;
using System.Collections.Generic;
using System.Data;

namespace TortaVia.NetTrmp.Audit.BLL
{
    /// <summary>
    /// 业务逻辑类Consult 的摘要说明。
    /// </summary>
    public class AuditConsult
    {
        /// <summary>
        /// Built once when the class is first used, through the generic factory keyed on the
        /// IConsult interface. Every static method in the class shares this instance, so whatever
        /// the factory returns decides the data access for the whole class.
        /// </summary>
        private static readonly TortaVia.NetTrmp.Audit.IDAL.IConsult dal = TortaVia.NetTrmp.Audit.DALFactory.DataAccess.CreatDalInstace<TortaVia.NetTrmp.Audit.IDAL.IConsult>();

        /// <summary>
        /// Has no effect, because all members are static and an instance carries no state.
        /// </summary>
        public AuditConsult()
        { }
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public static bool Exists(string customerToken, Guid consult_id)
        {
            return dal.Exists(customerToken, consult_id);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditConsult model)
        {
            return dal.Add(customerToken, model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditConsult model)
        {
            return dal.Update(customerToken, model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public static bool Delete(string customerToken, Guid consult_id)
        {

            return dal.Delete(customerToken, consult_id);
        }
        /// <summary>
        /// Deletes by project id instead of by consult id, so one call can remove every consult row
        /// that the data layer ties to that project.
        /// </summary>
        public static bool DeleteByProjID(string customerToken, Guid proj_id)
        {
            return dal.DeleteByProjID(customerToken, proj_id);
        }
        /// <summary>
        /// 批量删除数据
        /// </summary>
        public static bool DeleteList(string customerToken, string consult_idlist)
        {
            // The id list is passed on exactly as received, unlike AuditFlowInfo.DeleteList, which
            // reshapes its input first, so callers must already supply the format the data layer
            // expects.
            return dal.DeleteList(customerToken, consult_idlist);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.AuditConsult GetModel(string customerToken, Guid consult_id)
        {

            return dal.GetModel(customerToken, consult_id);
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
        public static List<TortaVia.NetTrmp.Audit.Model.AuditConsult> GetModelList(string customerToken, string strWhere)
        {
            // Uses the unpaged GetList, so every matching row is loaded and converted in one pass.
            DataTable dt = dal.GetList(customerToken, strWhere);
            return DataTableToList(dt);
        }

        /// <summary>
        /// Builds one model per row, in row order; a table with no rows gives an empty list, never
        /// null. Columns are read by name, so the table must contain all eleven columns read below,
        /// or the DataRow indexer throws ArgumentException; a null table throws
        /// NullReferenceException at dt.Rows.
        /// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditConsult> DataTableToList(DataTable dt)
        {
            List<TortaVia.NetTrmp.Audit.Model.AuditConsult> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditConsult>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                TortaVia.NetTrmp.Audit.Model.AuditConsult model;
                for (int n = 0; n < rowsCount; n++)
                {
                    model = new TortaVia.NetTrmp.Audit.Model.AuditConsult();
                    // A database NULL arrives as DBNull, whose ToString is the empty string, so
                    // this check skips NULL columns and leaves the model's default value.
                    // Non-empty text that is not a valid GUID makes new Guid throw
                    // FormatException, which stops the whole conversion.
                    if (!string.IsNullOrEmpty(dt.Rows[n]["consult_id"].ToString()))
                    {
                        model.ConsultId = new Guid(dt.Rows[n]["consult_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["proj_id"].ToString()))
                    {
                        model.ProjId = new Guid(dt.Rows[n]["proj_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["flow_id"].ToString()))
                    {
                        model.FlowId = new Guid(dt.Rows[n]["flow_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["step_id"].ToString()))
                    {
                        model.StepId = new Guid(dt.Rows[n]["step_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["role_id"].ToString()))
                    {
                        model.RoleId = new Guid(dt.Rows[n]["role_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["step_num"].ToString()))
                    {
                        // The text is parsed as an int with the current culture, so "3" becomes 3
                        // and any non-numeric text throws FormatException.
                        model.StepNum = int.Parse(dt.Rows[n]["step_num"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["consult_emp_id"].ToString()))
                    {
                        // Empty text and NULL are treated the same, so an empty consult_emp_id
                        // leaves the property at its default instead of setting it to "".
                        model.ConsultEmpId = dt.Rows[n]["consult_emp_id"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["emp_id"].ToString()))
                    {
                        model.EmpId = dt.Rows[n]["emp_id"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["consult_note"].ToString()))
                    {
                        model.ConsultNote = dt.Rows[n]["consult_note"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["add_date"].ToString()))
                    {
                        // The stored value is first formatted to text by ToString and then parsed
                        // back by DateTime.Parse, both with the current culture, so the round trip
                        // relies on that culture staying the same between the two calls.
                        model.AddDate = DateTime.Parse(dt.Rows[n]["add_date"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["modify_date"].ToString()))
                    {
                        model.ModifyDate = DateTime.Parse(dt.Rows[n]["modify_date"].ToString());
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
            // Goes through the two-argument GetList here instead of calling the data layer
            // directly, passing string.Empty as the filter.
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
        /// 是否存在相应数据
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="proj_id"></param>
        /// <param name="flow_id"></param>
        /// <param name="role_id"></param>
        /// <param name="step_id"></param>
        /// <param name="step_num"></param>
        /// <param name="consult_emp_id"></param>
        /// <returns></returns>
        public static Guid Exists(string customerToken, Guid proj_id, Guid flow_id, Guid role_id, Guid step_id, int step_num, string consult_emp_id)
        {
            // Unlike the bool Exists above, this overload matches on seven values at once and
            // returns the data layer's Guid result unchanged.
            return dal.Exists(customerToken, proj_id, flow_id, role_id, step_id, step_num, consult_emp_id);
        }

        /// <summary>
        /// 获得会商信息和项目左联列表
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="strWhere"></param>
        /// <param name="sortField"></param>
        /// <param name="sortType"></param>
        /// <param name="pageInfo"></param>
        /// <returns></returns>
        public static DataTable GetConsultJoinProjList(string customerToken, string strWhere, string sortField, string sortType, PageInfo pageInfo)
        {
            // sortField and sortType go down unchecked, unlike AuditEmpRole.GetListOfFrindlyData,
            // which limits both to known values before querying.
            return dal.GetConsultJoinProjList(customerToken, strWhere, sortField, sortType, pageInfo);
        }

        /// <summary>
        /// 会商管理-- 获得会商列表
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="username"></param>
        /// <param name="auditType">所有的事项类型</param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="searchText"></param>
        /// <param name="pageInfo"></param>
        /// <returns></returns>
        public static DataTable GetConsultJoinList(string customerToken, string username, string auditType, DateTime startDate, DateTime endDate, string searchText, PageInfo pageInfo)
        {
            return dal.GetConsultJoinList(customerToken, username, auditType, startDate, endDate, searchText, pageInfo);
        }
        #endregion  BasicMethod
    }
}
