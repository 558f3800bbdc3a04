/*
 * Holds the shared data-access object and the basic record operations of the AuditStepInfo partial
 * class. Each method passes customerToken and its other arguments to dal, an IStepInfo created by
 * DataAccess.CreatDalInstace when the type is initialized. Both partial files use that same
 * instance. DataTableToList is the one method here with logic of its own: it maps the rows of a
 * step table to model objects, and GetModelList applies it after a plain dal.GetList.
 */
using TortaVia.NetTrmp.Audit.DALFactory;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;
using System;
using System.Collections.Generic;
using System.Data;

namespace TortaVia.NetTrmp.Audit.BLL
{
	public partial class AuditStepInfo
    {
        /// <summary>
        /// Static and readonly: set once during type initialization and shared by every call,
        /// including those in the flow-steps part of this class.
        /// </summary>
        private readonly static IStepInfo dal = DataAccess.CreatDalInstace<IStepInfo>();
        /// <summary>
        /// All members are static, so an instance carries no state.
        /// </summary>
        public AuditStepInfo()
        {}
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public static bool Exists(string customerToken, System.Guid step_id)
        {
            // Like the other members of this region, this returns the dal's answer unchanged and
            // does no checking of its own.
            return dal.Exists(customerToken, step_id);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditStepInfo model)
        {
            return dal.Add(customerToken, model);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditStepInfo model)
        {
            return dal.Update(customerToken, model);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public static bool Delete(string customerToken, System.Guid step_id)
        {

            return dal.Delete(customerToken, step_id);
        }
        /// <summary>
        /// 批量删除数据
        /// </summary>
        public static bool DeleteList(string customerToken,string step_idlist )
        {
            // step_idlist goes to the dal exactly as given; this layer neither splits nor quotes
            // it.
            return dal.DeleteList(customerToken,step_idlist );
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.AuditStepInfo GetModel(string customerToken, System.Guid step_id)
        {
            return dal.GetModel(customerToken, step_id);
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
        public static List<TortaVia.NetTrmp.Audit.Model.AuditStepInfo> GetModelList(string customerToken, string strWhere)
        {
            // The condition goes unchanged to the same dal.GetList used by GetList, so the list
            // holds the same rows that overload would return.
            DataTable dt = dal.GetList(customerToken, strWhere);
            return DataTableToList(dt);
        }
        /// <summary>
        /// 转换DataTable到相应类型的list
        /// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditStepInfo> DataTableToList(DataTable dt)
        {
            // dt must not be null, since dt.Rows is read at once. Every column read below must
            // exist in the table, because indexing a missing column throws. An empty table gives
            // an empty list.
            List<TortaVia.NetTrmp.Audit.Model.AuditStepInfo> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditStepInfo>();
            int rowsCount = dt.Rows.Count;
            if (rowsCount > 0)
            {
                TortaVia.NetTrmp.Audit.Model.AuditStepInfo model;
                for (int n = 0; n < rowsCount; n++)
                {
                    model = new TortaVia.NetTrmp.Audit.Model.AuditStepInfo();
                    // A DBNull value becomes an empty string through ToString, so null database
                    // values are skipped and the property keeps its default, such as Guid.Empty or
                    // 0.
                    if (dt.Rows[n]["step_id"] != null && dt.Rows[n]["step_id"].ToString() != "")
                    {
                        model.StepId = new System.Guid(dt.Rows[n]["step_id"].ToString());
                    }
                    if (dt.Rows[n]["flow_id"] != null && dt.Rows[n]["flow_id"].ToString() != "")
                    {
                        model.FlowId = new System.Guid(dt.Rows[n]["flow_id"].ToString());
                    }
                    if (dt.Rows[n]["action_id"] != null && dt.Rows[n]["action_id"].ToString() != "")
                    {
                        model.ActionId = new System.Guid(dt.Rows[n]["action_id"].ToString());
                    }
                    if (dt.Rows[n]["role_id"] != null && dt.Rows[n]["role_id"].ToString() != "")
                    {
                        model.RoleId = new System.Guid(dt.Rows[n]["role_id"].ToString());
                    }
                    if (dt.Rows[n]["step_order_no"] != null && dt.Rows[n]["step_order_no"].ToString() != "")
                    {
                        // int.Parse and the Guid constructor throw on text that is not a valid
                        // number or Guid. One bad value aborts the whole conversion rather than
                        // skipping that row.
                        model.StepOrderNo = int.Parse(dt.Rows[n]["step_order_no"].ToString());
                    }
                    if (dt.Rows[n]["step_repeat_no"] != null && dt.Rows[n]["step_repeat_no"].ToString() != "")
                    {
                        model.StepRepeatNo = int.Parse(dt.Rows[n]["step_repeat_no"].ToString());
                    }
                    if (dt.Rows[n]["add_date"] != null && dt.Rows[n]["add_date"].ToString() != "")
                    {
                        // DateTime.Parse uses the current culture, so the stored date text must be
                        // readable in that culture.
                        model.AddDate = DateTime.Parse(dt.Rows[n]["add_date"].ToString());
                    }
                    if (dt.Rows[n]["add_emp_id"] != null && dt.Rows[n]["add_emp_id"].ToString() != "")
                    {
                        model.AddEmpId = dt.Rows[n]["add_emp_id"].ToString();
                    }
                    if (dt.Rows[n]["modify_date"] != null && dt.Rows[n]["modify_date"].ToString() != "")
                    {
                        model.ModifyDate = DateTime.Parse(dt.Rows[n]["modify_date"].ToString());
                    }
                    if (dt.Rows[n]["modify_emp_id"] != null && dt.Rows[n]["modify_emp_id"].ToString() != "")
                    {
                        model.ModifyEmpId = dt.Rows[n]["modify_emp_id"].ToString();
                    }
                    if (dt.Rows[n]["del_sign"] != null && dt.Rows[n]["del_sign"].ToString() != "")
                    {
                        model.DelSign = int.Parse(dt.Rows[n]["del_sign"].ToString());
                    }

                    if (dt.Rows[n]["isauto"] != null && dt.Rows[n]["isauto"].ToString() != "")
                    {
                        // isauto is held as an int here. GetAuditProjModelByType compares it with
                        // 0 to decide whether a flow's first step keeps its role, while the other
                        // part of this class compares the raw column text with "0", "1" and "2".
                        model.isauto = int.Parse(dt.Rows[n]["isauto"].ToString());
                    }
                    modelList.Add(model);
                }
            }
            return modelList;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public static DataTable GetAllList(string customerToken)
        {
            // An empty condition string is passed as strWhere; what it selects is left to the dal.
            return GetList(customerToken, "");
        }

        /// <summary>
        /// 分页获取数据列表
        /// </summary>
        public static DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo)
        {
            // Paging details travel in pageInfo to the dal; this layer adds nothing.
            return dal.GetList(customerToken, strWhere, pageInfo);
        }

        public static int AddBatch(string customerToken, List<TortaVia.NetTrmp.Audit.Model.AuditStepInfo> list)
        {
            // Returns the dal's int result for the batch unchanged.
            return dal.AddBatch(customerToken, list);
        }
        #endregion  BasicMethod
    }
}
