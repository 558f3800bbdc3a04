/*
 * A static business layer for flow records, where most methods pass their arguments, customer
 * token first, to one shared data-access object. Its own logic is in the two DeleteList overloads,
 * which turn a pipe-separated id string into a quoted, comma-separated list before handing it
 * down, and in DataTableToList, which maps rows to models and reads is_system as a boolean.
 * GetModelList and GetAllList build on the members here instead of calling the data layer
 * directly.
 */
using TortaVia.NetTrmp.Common.Model;
using System;
using System.Collections.Generic;
using System.Data;

namespace TortaVia.NetTrmp.Audit.BLL
{
    /// <summary>
    /// 业务逻辑类FlowInfo 的摘要说明。
    /// </summary>
    public class AuditFlowInfo
    {
        /// <summary>
        /// Created once through the generic factory keyed on IFlowInfo and shared by every static
        /// method.
        /// </summary>
        private static readonly TortaVia.NetTrmp.Audit.IDAL.IFlowInfo dal = TortaVia.NetTrmp.Audit.DALFactory.DataAccess.CreatDalInstace<TortaVia.NetTrmp.Audit.IDAL.IFlowInfo>();

        /// <summary>
        /// Has no effect, because all members are static.
        /// </summary>
        public AuditFlowInfo()
        { }
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public static bool Exists(string customerToken, Guid flow_id)
        {
            return dal.Exists(customerToken, flow_id);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditFlowInfo model)
        {
            return dal.Add(customerToken, model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditFlowInfo model)
        {
            return dal.Update(customerToken, model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public static bool Delete(string customerToken, Guid flow_id)
        {
            return dal.Delete(customerToken, flow_id);
        }
        /// <summary>
        /// 批量删除数据
        /// </summary>
        public static bool DeleteList(string customerToken, string flow_idlist)
        {
            // Normalises the id list. Tracing "a|b|": the trailing pipe is removed to give "a|b",
            // the Replace gives "a','b", and the Format gives "'a','b'". Only one trailing pipe is
            // removed, so "a||" becomes "'a',''". A null list throws NullReferenceException here.
            int nIndex = flow_idlist.LastIndexOf('|');
            // For an empty string, LastIndexOf returns -1 and Length - 1 is also -1. The nIndex >=
            // 0 test stops Remove(-1, 1) from throwing, so "" ends up as "''".
            if (nIndex >= 0 && nIndex == flow_idlist.Length - 1)
                flow_idlist = flow_idlist.Remove(flow_idlist.Length - 1, 1);
            // Single quotes are removed before pipes are replaced, so an input of x'y|z becomes
            // 'xy','z' and no quote from the input reaches the list.
            string idList = flow_idlist.Replace("'", "").Replace("|", "','");
            idList = string.Format("'{0}'", idList);

            return dal.DeleteList(customerToken, idList);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.AuditFlowInfo GetModel(string customerToken, Guid flow_id)
        {
            return dal.GetModel(customerToken, flow_id);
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
        public static List<TortaVia.NetTrmp.Audit.Model.AuditFlowInfo> GetModelList(string customerToken, string strWhere)
        {
            DataTable dt = dal.GetList(customerToken, strWhere);
            // Loads every matching row through the unpaged GetList, then converts it.
            return DataTableToList(dt);
        }

        /// <summary>
        /// Builds one model per row, in row order, or an empty list for an empty table. All eleven
        /// columns read below must be present, or the DataRow indexer throws ArgumentException.
        /// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditFlowInfo> DataTableToList(DataTable dt)
        {
            List<TortaVia.NetTrmp.Audit.Model.AuditFlowInfo> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditFlowInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                TortaVia.NetTrmp.Audit.Model.AuditFlowInfo model;
                for (int n = 0; n < rowsCount; n++)
                {
                    model = new TortaVia.NetTrmp.Audit.Model.AuditFlowInfo();
                    // A NULL column gives DBNull, whose ToString is empty, so it is skipped and
                    // keeps the model default. Non-GUID text throws FormatException and aborts the
                    // whole conversion.
                    if (!string.IsNullOrEmpty(dt.Rows[n]["flow_id"].ToString()))
                    {
                        model.FlowId = new Guid(dt.Rows[n]["flow_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["flow_name"].ToString()))
                    {
                        model.FlowName = dt.Rows[n]["flow_name"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["flow_remark"].ToString()))
                    {
                        model.FlowRemark = dt.Rows[n]["flow_remark"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["order_no"].ToString()))
                    {
                        // order_no must hold integer text, for example "5" becomes 5; anything
                        // else throws FormatException.
                        model.OrderNo = int.Parse(dt.Rows[n]["order_no"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["is_system"].ToString()))
                    {
                        // Both "1" and any casing of "true" set IsSystem to true, which covers a
                        // numeric flag and a boolean column whose ToString is "True". Any other
                        // non-empty text, such as "0" or "False", sets it to false, and NULL
                        // leaves the default.
                        if (dt.Rows[n]["is_system"].ToString() == "1" || dt.Rows[n]["is_system"].ToString().ToLower() == "true")
                        {
                            model.IsSystem = true;
                        }
                        else
                        {
                            model.IsSystem = false;
                        }
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["add_emp_id"].ToString()))
                    {
                        model.AddEmpId = dt.Rows[n]["add_emp_id"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["add_date"].ToString()))
                    {
                        // Dates are formatted and reparsed with the current culture, so both steps
                        // must run under the same culture.
                        model.AddDate = DateTime.Parse(dt.Rows[n]["add_date"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["modify_emp_id"].ToString()))
                    {
                        model.ModifyEmpId = dt.Rows[n]["modify_emp_id"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["modify_date"].ToString()))
                    {
                        model.ModifyDate = DateTime.Parse(dt.Rows[n]["modify_date"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["del_sign"].ToString()))
                    {
                        model.DelSign = int.Parse(dt.Rows[n]["del_sign"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["del_emp_id"].ToString()))
                    {
                        model.DelEmpId = dt.Rows[n]["del_emp_id"].ToString();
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
            // Delegates to the two-argument GetList with an empty filter.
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

        #endregion

        #region 2017年8月17日 补充公共类库

        /// <summary>
        /// 批量删除事务流程
        /// </summary>
        /// <param name="flow_idlist"></param>
        /// <param name="del_emp_id"></param>
        /// <returns></returns>
        public static bool DeleteList(string customerToken, string flow_idlist, string del_emp_id)
        {
            // Uses the same normalisation as the two-argument DeleteList, for example "f1|f2"
            // becomes "'f1','f2'", and also passes del_emp_id down.
            int nIndex = flow_idlist.LastIndexOf('|');
            if (nIndex >= 0 && nIndex == flow_idlist.Length - 1)
                flow_idlist = flow_idlist.Remove(flow_idlist.Length - 1, 1);
            string idList = flow_idlist.Replace("'", "").Replace("|", "','");
            idList = string.Format("'{0}'", idList);

            return dal.DeleteList(customerToken, idList, del_emp_id);
        }
        /// <summary>
        /// 根据流程ID获取名称
        /// </summary>
        /// <param name="flow_id"></param>
        /// <returns></returns>
        public static string GetFlowName(string customerToken, Guid flow_id)
        {
            return dal.GetFlowName(customerToken, flow_id);
        }
        /// <summary>
        /// 获取流程的最大排序号
        /// </summary>
        /// <returns></returns>
        public static int GetMaxOrderNo(string customerToken)
        {
            // Returns the data layer's int unchanged; no offset is added here.
            return dal.GetMaxOrderNo(customerToken);
        }

        /// <summary>
        /// 获取流程action的id字符串
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="flow_id"></param>
        /// <param name="isAll"></param>
        /// <returns></returns>	
        public static string GetFlowActionIDs(string customerToken, Guid flow_id, bool isAll = true)
        {
            // isAll defaults to true, so callers who leave it out get the true variant from the
            // data layer.
            return dal.GetFlowActionIDs(customerToken, flow_id, isAll);
        }
        #endregion
    }
}
