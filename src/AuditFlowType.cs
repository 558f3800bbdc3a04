/*
 * A static business layer for the links between an item type, a flow and a year. The basic create,
 * read, update, delete and list methods forward to one shared data-access object. The rest build
 * on each other: GetModel by type and year composes a filter and reuses GetModelList and
 * DataTableToList, HasType with an int first turns the number into a type id through
 * AuditTypeInfo, and GetAppropriateFlowType takes the first result of GetAppropriateModelList,
 * which formats the source model with ResourceAnalyzer before querying.
 */
using TortaVia.NetTrmp.Common.Model;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TortaVia.NetTrmp.Audit.BLL
{
    /// <summary>
    /// 业务逻辑类FlowType 的摘要说明。
    /// </summary>
    public class AuditFlowType
    {
        /// <summary>
        /// Created once through the generic factory keyed on IFlowType and shared by every static
        /// method in the class.
        /// </summary>
        private static readonly TortaVia.NetTrmp.Audit.IDAL.IFlowType dal = TortaVia.NetTrmp.Audit.DALFactory.DataAccess.CreatDalInstace<TortaVia.NetTrmp.Audit.IDAL.IFlowType>();
        /// <summary>
        /// Has no effect, because all members are static.
        /// </summary>
        public AuditFlowType()
        { }
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public static bool Exists(string customerToken, Guid flow_type_id)
        {
            return dal.Exists(customerToken, flow_type_id);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditFlowType model)
        {
            return dal.Add(customerToken, model);
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditFlowType model)
        {
            return dal.Update(customerToken, model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public static bool Delete(string customerToken, Guid flow_type_id)
        {

            return dal.Delete(customerToken, flow_type_id);
        }
        /// <summary>
        /// 批量删除数据
        /// </summary>
        public static bool DeleteList(string customerToken, string flow_type_idlist)
        {
            // The id list is forwarded as received, unlike AuditFlowInfo.DeleteList, which
            // reformats its input.
            return dal.DeleteList(customerToken, flow_type_idlist);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.AuditFlowType GetModel(string customerToken, Guid flow_type_id)
        {

            return dal.GetModel(customerToken, flow_type_id);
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
        public static List<TortaVia.NetTrmp.Audit.Model.AuditFlowType> GetModelList(string customerToken, string strWhere)
        {
            DataTable dt = dal.GetList(customerToken, strWhere);
            // Loads every matching row through the unpaged GetList before converting it.
            return DataTableToList(dt);
        }
        /// <summary>
        /// 转换列表
        /// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditFlowType> DataTableToList(DataTable dt)
        {
            // Builds one model per row, in row order, or an empty list for an empty table. All
            // thirteen columns read below must exist, or the DataRow indexer throws
            // ArgumentException.
            List<TortaVia.NetTrmp.Audit.Model.AuditFlowType> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditFlowType>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                TortaVia.NetTrmp.Audit.Model.AuditFlowType model;
                for (int n = 0; n < rowsCount; n++)
                {
                    model = new TortaVia.NetTrmp.Audit.Model.AuditFlowType();
                    // DBNull.ToString is empty, so NULL columns are skipped and keep the model
                    // defaults. Text that is not a GUID throws FormatException and aborts the
                    // whole list.
                    if (!string.IsNullOrEmpty(dt.Rows[n]["flow_type_id"].ToString()))
                    {
                        model.FlowTypeId = new Guid(dt.Rows[n]["flow_type_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["type_id"].ToString()))
                    {
                        model.TypeId = new Guid(dt.Rows[n]["type_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["flow_id"].ToString()))
                    {
                        model.FlowId = new Guid(dt.Rows[n]["flow_id"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["year_info"].ToString()))
                    {
                        // year_info must be integer text, so "2020" becomes 2020 and non-numeric
                        // text throws FormatException.
                        model.YearInfo = int.Parse(dt.Rows[n]["year_info"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["add_date"].ToString()))
                    {
                        // Dates are formatted and reparsed with the current culture, so both steps
                        // must see the same culture.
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
                    if (!string.IsNullOrEmpty(dt.Rows[n]["del_emp_id"].ToString()))
                    {
                        model.DelEmpId = dt.Rows[n]["del_emp_id"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["del_sign"].ToString()))
                    {
                        model.DelSign = int.Parse(dt.Rows[n]["del_sign"].ToString());
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["filter"].ToString()))
                    {
                        // filter and description are copied as plain text, and empty text is
                        // treated the same as NULL.
                        model.Filter = dt.Rows[n]["filter"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["description"].ToString()))
                    {
                        model.Description = dt.Rows[n]["description"].ToString();
                    }
                    if (!string.IsNullOrEmpty(dt.Rows[n]["order_index"].ToString()))
                    {
                        model.OrderIndex = int.Parse(dt.Rows[n]["order_index"].ToString());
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

        #region 2017年8月17日 补充公共类库方法

        /// <summary>
        /// 根据类型和年份查询事项关联的流程
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="auditTypeID"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public static TortaVia.NetTrmp.Audit.Model.AuditFlowType GetModel(string customerToken, Guid auditTypeID, int year)
        {
            // For year 2020, this builds "[year_info]=2020 and [type_id]='<guid>' and del_sign=0",
            // where the GUID uses its default hyphenated form. Only rows with del_sign 0 can
            // match.
            string filter = string.Format("[year_info]={0} and [type_id]='{1}' and del_sign=0", year, auditTypeID);
            var list = GetModelList(customerToken, filter);
            // Returns null when no row matches. When several rows match, no sort is applied here,
            // so the first one in the data layer's order is returned.
            return list?.FirstOrDefault();
        }

        /// <summary>
        /// 查询某年某事项是否存在关联流程
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="year"></param>
        /// <param name="type_id"></param>
        /// <returns></returns>
        public static Guid HasType(string customerToken, int year, Guid type_id)
        {
            return dal.HasType(customerToken, year, type_id);
        }
        /// <summary>
        /// 查询某年某事项是否存在关联流程
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="year"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Guid HasType(string customerToken, int year, int type)
        {
            // Turns the numeric type into a type id first. When that lookup gives Guid.Empty, the
            // method returns Guid.Empty at once and the data layer is never called.
            Guid typeid = AuditTypeInfo.GetTypeID(customerToken, type);
            if (typeid == Guid.Empty)
                return Guid.Empty;
            return dal.HasType(customerToken, year, typeid);
        }
        /// <summary>
        /// 年报、季报在设置指定年份的流程前，必须设置前一年的流程，那么指定年最小的设置年份为表中的年份最小值+1
        /// </summary>
        /// <returns></returns>
        public static int GetMinYear(string customerToken)
        {
            return dal.GetMinYear(customerToken);
        }
        /// <summary>
        /// 根据类型id查询定义的应用审核流程
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="type_id"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditFlowType> GetModelList(string customerToken, Guid type_id, int year)
        {
            return dal.GetModelList(customerToken, type_id, year);
        }
        /// <summary>
        /// 根据自定义的流程筛选规则，返回合适的流程集合
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="typeId"></param>
        /// <param name="year"></param>
        /// <param name="modelResource"></param>
        /// <returns></returns>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditFlowType> GetAppropriateModelList(string customerToken, Guid typeId, int year, TortaVia.NetTrmp.Audit.Model.IAuditBase modelResource)
        {
            // The resource model is converted by ResourceAnalyzer.FormatResource before the call,
            // so the data layer receives that formatted value instead of the model object.
            return dal.GetAppropriateModelList(customerToken, typeId, year, ResourceAnalyzer.FormatResource(modelResource));
        }
        /// <summary>
        /// 根据自定义流程筛选规则获取适合的流程
        /// 目前考虑多个流程符合条件，则选择第一个(这原先是俄国的做法，当初如何设想的不清楚，但是要兼容以前的做法)
        /// </summary>
        /// <param name="customerToken"></param>
        /// <param name="typeId"></param>
        /// <param name="year"></param>
        /// <param name="modelResource"></param>
        /// <returns></returns>
        public static TortaVia.NetTrmp.Audit.Model.AuditFlowType GetAppropriateFlowType(string customerToken, Guid typeId, int year, TortaVia.NetTrmp.Audit.Model.IAuditBase modelResource)
        {
            // A null or empty result gives null, so callers must check for it. No sort is applied
            // here, so "first" follows the order of the list the data layer returns.
            List<TortaVia.NetTrmp.Audit.Model.AuditFlowType> flowTypes = GetAppropriateModelList(customerToken, typeId, year, modelResource);
            if (flowTypes != null && flowTypes.Count > 0)
            {
                return flowTypes[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 复制流程从上一年至指定年份
        /// </summary>
        public static bool CopyFlowType(string customerToken, int iCurYear, int iPrevYear, string sCurUserName)
        {
            // The two years are passed separately, and nothing here checks that iPrevYear is one
            // less than iCurYear; sCurUserName is forwarded for the data layer to use.
            return dal.CopyFlowType(customerToken, iCurYear, iPrevYear, sCurUserName);
        }
        #endregion

    }
}
