/*
 * Business-layer access to audit type records, which can be addressed by a Guid type_id or by an
 * integer u_type_id. Most methods forward to a static ITypeInfo dal created when the type is
 * initialized. DeleteList turns a '|'-separated id list into a quoted list. GetNoList reduces a
 * query to distinct u_type_id values. The name-and-year GetList adds a creator name to each row
 * from People. GetAuditProjModelByType builds an unsaved AuditProj by asking AuditFlowType for the
 * matching flow and AuditStepInfo for that flow's first step.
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
    /// <summary>
    ///业务逻辑类
    /// </summary>
	public partial class AuditTypeInfo
	{
		/// <summary>
		/// Static and readonly: one instance, set when the type is initialized, serves every method
		/// in this class.
		/// </summary>
		private readonly static TortaVia.NetTrmp.Audit.IDAL.ITypeInfo dal =TortaVia.NetTrmp.Audit.DALFactory.DataAccess.CreatDalInstace<TortaVia.NetTrmp.Audit.IDAL.ITypeInfo>();
		public AuditTypeInfo()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public static bool Exists(string customerToken, System.Guid type_id)
		{
			return dal.Exists(customerToken, type_id);
		}

        /// <summary>
        /// Integer-key overload. GetTypeID below returns the Guid for a given u_type_id, and Delete
        /// and GetModel come in the same two forms.
        /// </summary>
        public static bool Exists(string customerToken, int u_type_id)
        {
            return dal.Exists(customerToken, u_type_id);
        }

        /// <summary>
		/// 增加一条数据
		/// </summary>
		public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditTypeInfo model)
		{
			return dal.Add(customerToken, model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditTypeInfo model)
		{
			return dal.Update(customerToken, model);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public static TortaVia.NetTrmp.Audit.Model.AuditTypeInfo GetModel(string customerToken, System.Guid type_id)
		{
			return dal.GetModel(customerToken, type_id);
		}

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.AuditTypeInfo GetModel(string customerToken, int u_type_id)
        {
            return dal.GetModel(customerToken, u_type_id);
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
		public static List<TortaVia.NetTrmp.Audit.Model.AuditTypeInfo> GetModelList(string customerToken, string strWhere)
		{
			DataTable dt = dal.GetList(customerToken, strWhere);
			return DataTableToList(dt);
		}
		/// <summary>
		/// 转换DataTable到相应类型的list
		/// </summary>
		public static List<TortaVia.NetTrmp.Audit.Model.AuditTypeInfo> DataTableToList(DataTable dt)
		{
			List<TortaVia.NetTrmp.Audit.Model.AuditTypeInfo> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditTypeInfo>();
			// dt must not be null, and every column read below must exist in the table. DBNull
			// values turn into empty strings and are skipped, so those properties keep their
			// defaults.
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
                TortaVia.NetTrmp.Audit.Model.AuditTypeInfo tempModel;
				for (int n = 0; n < rowsCount; n++)
				{
					tempModel = new TortaVia.NetTrmp.Audit.Model.AuditTypeInfo();
					if (dt.Rows[n]["type_id"] != null && dt.Rows[n]["type_id"].ToString() != "")
					{
						tempModel.TypeId = new System.Guid(dt.Rows[n]["type_id"].ToString());
					}
                    if (dt.Rows[n]["u_type_id"] != null && dt.Rows[n]["u_type_id"].ToString() != "")
                    {
                        tempModel.UTypeId = int.Parse(dt.Rows[n]["u_type_id"].ToString());
                    }
					if (dt.Rows[n]["type_name"] != null && dt.Rows[n]["type_name"].ToString() != "")
					{
						tempModel.TypeName=dt.Rows[n]["type_name"].ToString();
					}
					if (dt.Rows[n]["type_remark"] != null && dt.Rows[n]["type_remark"].ToString() != "")
					{
						tempModel.TypeRemark=dt.Rows[n]["type_remark"].ToString();
					}
					if (dt.Rows[n]["is_system"] != null && dt.Rows[n]["is_system"].ToString() != "")
					{
						// is_system counts as true for "1" or for "true" in any letter case. Any
						// other non-empty value, such as "0" or "no", gives false.
						if ((dt.Rows[n]["is_system"].ToString() == "1") || (dt.Rows[n]["is_system"].ToString().ToLower() == "true"))
						{
						tempModel.IsSystem = true;
						}
						else
						{
							tempModel.IsSystem= false;
						}
					}
					if (dt.Rows[n]["add_date"] != null && dt.Rows[n]["add_date"].ToString() != "")
					{
						tempModel.AddDate = DateTime.Parse(dt.Rows[n]["add_date"].ToString());
					}
					if (dt.Rows[n]["add_emp_id"] != null && dt.Rows[n]["add_emp_id"].ToString() != "")
					{
						tempModel.AddEmpId=dt.Rows[n]["add_emp_id"].ToString();
					}
					if (dt.Rows[n]["modify_date"] != null && dt.Rows[n]["modify_date"].ToString() != "")
					{
						tempModel.ModifyDate = DateTime.Parse(dt.Rows[n]["modify_date"].ToString());
					}
					if (dt.Rows[n]["modify_emp_id"] != null && dt.Rows[n]["modify_emp_id"].ToString() != "")
					{
						tempModel.ModifyEmpId=dt.Rows[n]["modify_emp_id"].ToString();
					}
					if (dt.Rows[n]["del_emp_id"] != null && dt.Rows[n]["del_emp_id"].ToString() != "")
					{
						tempModel.DelEmpId=dt.Rows[n]["del_emp_id"].ToString();
					}
					if (dt.Rows[n]["del_sign"] != null && dt.Rows[n]["del_sign"].ToString() != "")
					{
						tempModel.DelSign = int.Parse(dt.Rows[n]["del_sign"].ToString());
					}
					if (dt.Rows[n]["IsEnabled"] != null && dt.Rows[n]["IsEnabled"].ToString() != "")
					{
						// IsEnabled goes through int.Parse, so unlike is_system it must hold a
						// number. Text such as "true" would throw here.
						tempModel.IsEnabled = int.Parse( dt.Rows[n]["IsEnabled"].ToString());

                    }
					modelList.Add(tempModel);
				}
			}
			return modelList;
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public static DataTable GetAllList(string customerToken)
		{
			return GetList(customerToken, "");
		}

		/// <summary>
		/// 分页获取数据列表
		/// </summary>
		public static DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo)
		{
			return dal.GetList(customerToken, strWhere,pageInfo);
		}

        public static bool Delete(string customerToken, System.Guid type_id, string del_emp_id)
        {
            return dal.Delete(customerToken, type_id, del_emp_id);
        }
        public static bool Delete(string customerToken, int u_type_id, string del_emp_id)
        {
            return dal.Delete(customerToken, u_type_id, del_emp_id);
        }
        /// <summary>
        /// 批量删除数据
        /// <param name="type_idlist">以',号分隔的type_id列表</param>
        /// <param name="del_emp_id">bll维护人工号</param>
        /// </summary>
        public static bool DeleteList(string customerToken, string type_idlist, string del_emp_id)
        {
            //审批流程类型
            int last=type_idlist.LastIndexOf('|');
            // A single trailing '|' is removed first so that it does not turn into an empty id at
            // the end of the list. Only one is removed.
            if (last >= 0 && last == type_idlist.Length-1)
                type_idlist = type_idlist.Remove(type_idlist.Length-1, 1);
            // Example: "a|b|" becomes "a|b", then a','b once existing quotes are removed and each
            // '|' becomes "','", and finally 'a','b' after the outer quotes are added below.
            string strType_ID = type_idlist.Replace("'", "").Replace("|", "','");
            strType_ID = string.Format("'{0}'", strType_ID);
            // del_emp_id goes to the dal together with the quoted list; the list itself is built
            // only from type_idlist.
            return dal.DeleteList(customerToken, strType_ID, del_emp_id);
        }

        public static Guid GetTypeID(string customerToken, int u_type_id)
        {
            return dal.GetTypeID(customerToken, u_type_id);
        }

        public static string GetTypeName(string customerToken, Guid type_id)
        {
            return dal.GetTypeName(customerToken, type_id);
        }

        public static DataTable GetNoList(string customerToken, string strWhere)
        {
            DataTable dt = dal.GetList(customerToken, strWhere);
            // Runs the normal filtered query, then keeps only the u_type_id column with duplicates
            // removed, since ToTable is called with distinct true. All other columns are dropped.
            return dt.DefaultView.ToTable(true, "u_type_id");
        }
        #endregion  BasicMethod

        /// <summary>
        /// Returns null when no flow type fits the type, year and resource, or when that flow has
        /// no first step. Otherwise it returns a new AuditProj that is not stored anywhere: it sits
        /// on the first step, with ProjId Guid.Empty, empty names and zero step counters.
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.AuditProj GetAuditProjModelByType(string customerToken, Guid type_id, int year_time,IAuditBase modelResource)
        {
            //由于审核信息分为年审和流程审核 必须找到对应的流程id
            TortaVia.NetTrmp.Audit.Model.AuditFlowType _modelflowtype = AuditFlowType.GetAppropriateFlowType(customerToken, type_id, year_time, modelResource);
            TortaVia.NetTrmp.Audit.Model.AuditProj model = null;
            if (_modelflowtype != null) //保证该流程审核类别存在
            {
                TortaVia.NetTrmp.Audit.Model.AuditStepInfo _modelstep = AuditStepInfo.GetFirstStep(customerToken, _modelflowtype.FlowId);
                if (_modelstep != null) //保证存在起始的审核步骤
                {
                    model = new TortaVia.NetTrmp.Audit.Model.AuditProj();
                    model.FlowId = _modelflowtype.FlowId;
                    model.StepId = _modelstep.StepId;
                    // The first step's role is copied only when isauto is 0; any other value sets
                    // RoleId to Guid.Empty.
                    if (_modelstep.isauto == 0)
                    {
                        model.RoleId = _modelstep.RoleId;
                    }
                    else
                    {
                        model.RoleId = Guid.Empty;
                    }
                    
                    model.TypeId = type_id;
                    model.YearInfo = year_time;
                    model.ProjId = Guid.Empty;
                    model.ProjName = string.Empty;
                    model.StepNum = 0;
                    model.StepAgreeNo = 0;
                    model.AuditName = string.Empty;
                } 
            }
            return model;
        }

        /// <summary>
        /// After the dal query, adds a CreatorName string column and fills it for each row by
        /// looking up add_emp_id through People.GetModel. Rows with no matching person get an empty
        /// string. The dal's table must have an add_emp_id column.
        /// </summary>
        public static DataTable GetList(string customerToken, string typeName, int year, PageInfo pageInfo)
        {
            DataTable dt = dal.GetList(customerToken, typeName, year, pageInfo);
            dt.Columns.Add("CreatorName", System.Type.GetType("System.String"));
            foreach (DataRow item in dt.Rows)
            {
                item["CreatorName"] = Common.BLL.People.GetModel(item["add_emp_id"].ToString()) == null ? "" : Common.BLL.People.GetModel(item["add_emp_id"].ToString()).Name;
            }
            return dt;
        }
        public static DataTable GetAuditStepByType(string customerToken, Guid auditTypeId, int yearInfo)
        {
            // Passes the type id and year to the dal and returns its table unchanged.
            return dal.GetAuditStepByType(customerToken, auditTypeId, yearInfo);
        }
    }
}
