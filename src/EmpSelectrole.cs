/*
 * Business-layer access to EmpSelectrole records, each holding a step, a project, a role company
 * and an employee; CopyRoleEmpByProj in AuditStepInfo writes them through InsertList. Most methods
 * hand their arguments unchanged to a static IEmpSelectrole dal created when the type is
 * initialized. GetModelByCache puts a per-process cache in front of dal.GetModel. DataTableToList
 * maps query rows to model objects for GetModelList.
 */
using TortaVia.Cache;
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
	public partial class EmpSelectrole
	{
		/// <summary>
		/// Static and readonly: set once during type initialization and shared by every method,
		/// including the cached read below.
		/// </summary>
		private readonly static TortaVia.NetTrmp.Audit.IDAL.IEmpSelectrole dal=TortaVia.NetTrmp.Audit.DALFactory.DataAccess.CreatDalInstace<TortaVia.NetTrmp.Audit.IDAL.IEmpSelectrole>();
		public EmpSelectrole()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public static bool Exists(string customerToken, System.Guid emp_selectrole_id)
		{
			return dal.Exists(customerToken, emp_selectrole_id);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.EmpSelectrole model)
		{
			return dal.Add(customerToken, model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.EmpSelectrole model)
		{
			return dal.Update(customerToken, model);
		}

		/// <summary>
        /// 删除一条数据
		/// </summary>
		public static bool Delete(string customerToken, System.Guid emp_selectrole_id)
		{
			
			return dal.Delete(customerToken, emp_selectrole_id);
		}
        /// <summary>
        /// 批量删除数据
        /// </summary>
        public static bool DeleteList(string customerToken, string emp_selectrole_idlist)
        {
            return dal.DeleteList(customerToken, emp_selectrole_idlist);
        }
        /// <summary>
        /// 根据项目和步骤删除审核人记录
        /// </summary>
        /// <returns></returns>
        public static bool DeleteByStep(string customerToken, Guid step_id, System.Guid proj_id)
        {
            // Targets the rows of one step within one project, the same step and project pair that
            // CopyRoleEmpByProj writes for each isauto "2" step.
            return dal.DeleteByStep(customerToken, step_id, proj_id);
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.EmpSelectrole GetModel(string customerToken, System.Guid emp_selectrole_id)
        {
            return dal.GetModel(customerToken, emp_selectrole_id);
        }
        
        /// <summary>
        /// 得到一个对象实体(缓存)
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.EmpSelectrole GetModelByCache(string customerToken, System.Guid emp_selectrole_id)
        {
			// The cache key carries customerToken as well as the id, so each customer's entries are
			// cached apart.
			string CacheKey = "EmpSelectroleModel-" + customerToken + "-" + emp_selectrole_id;
            // Update, Delete and the other writers in this class do not remove cache entries, so a
            // hit returns the stored object without going back to the dal.
            object objModel = TortaVia.NetTrmp.Environment.NetTrmpEnvironment.InProcessCache.Get(CacheKey);
			if (objModel == null)
			{
				try
				{
					// Any exception from the lookup is swallowed and objModel stays null, so
					// callers see a failed read the same way as a missing record.
					objModel = dal.GetModel(customerToken, emp_selectrole_id);
					// Null results are not cached, so a missing id is read from the dal again on
					// every call.
					if (objModel != null)
					{
                        TortaVia.NetTrmp.Environment.NetTrmpEnvironment.InProcessCache.Insert(CacheKey, objModel);
					}
				}
				catch{}
			}
            // The direct cast expects any object under this key to be an EmpSelectrole. A null
            // result passes through as null.
            return (TortaVia.NetTrmp.Audit.Model.EmpSelectrole)objModel;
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
		public static List<TortaVia.NetTrmp.Audit.Model.EmpSelectrole> GetModelList(string customerToken, string strWhere)
		{
			DataTable dt = dal.GetList(customerToken, strWhere);
			return DataTableToList(dt);
		}
		/// <summary>
		/// 转换DataTable到相应类型的list
		/// </summary>
		public static List<TortaVia.NetTrmp.Audit.Model.EmpSelectrole> DataTableToList(DataTable dt)
		{
			List<TortaVia.NetTrmp.Audit.Model.EmpSelectrole> modelList = new List<TortaVia.NetTrmp.Audit.Model.EmpSelectrole>();
			// dt must not be null, and every column read below must exist. A DBNull value is
			// skipped and the property keeps its default; an invalid Guid or number throws.
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
                TortaVia.NetTrmp.Audit.Model.EmpSelectrole model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new TortaVia.NetTrmp.Audit.Model.EmpSelectrole();
					if (dt.Rows[n]["emp_selectrole_id"] != null && dt.Rows[n]["emp_selectrole_id"].ToString() != "")
					{
						model.EmpSelectroleId= new System.Guid(dt.Rows[n]["emp_selectrole_id"].ToString());
					}
					if (dt.Rows[n]["step_id"] != null && dt.Rows[n]["step_id"].ToString() != "")
					{
						model.StepId= new System.Guid(dt.Rows[n]["step_id"].ToString());
					}
					if (dt.Rows[n]["proj_id"] != null && dt.Rows[n]["proj_id"].ToString() != "")
					{
						model.ProjId= new System.Guid(dt.Rows[n]["proj_id"].ToString());
					}
					if (dt.Rows[n]["role_company_id"] != null && dt.Rows[n]["role_company_id"].ToString() != "")
					{
						model.RoleCompanyId=dt.Rows[n]["role_company_id"].ToString();
					}
					if (dt.Rows[n]["emp_id"] != null && dt.Rows[n]["emp_id"].ToString() != "")
					{
						model.EmpId=dt.Rows[n]["emp_id"].ToString();
					}
					if (dt.Rows[n]["add_date"] != null && dt.Rows[n]["add_date"].ToString() != "")
					{
						model.AddDate = DateTime.Parse(dt.Rows[n]["add_date"].ToString());
					}
					if (dt.Rows[n]["add_emp_id"] != null && dt.Rows[n]["add_emp_id"].ToString() != "")
					{
						model.AddEmpId=dt.Rows[n]["add_emp_id"].ToString();
					}
					if (dt.Rows[n]["modify_date"] != null && dt.Rows[n]["modify_date"].ToString() != "")
					{
						model.ModifyDate = DateTime.Parse(dt.Rows[n]["modify_date"].ToString());
					}
					if (dt.Rows[n]["modify_emp_id"] != null && dt.Rows[n]["modify_emp_id"].ToString() != "")
					{
						model.ModifyEmpId=dt.Rows[n]["modify_emp_id"].ToString();
					}
					if (dt.Rows[n]["del_sign"] != null && dt.Rows[n]["del_sign"].ToString() != "")
					{
						model.DelSign = int.Parse(dt.Rows[n]["del_sign"].ToString());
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
			return GetList(customerToken, "");
		}

		/// <summary>
		/// 分页获取数据列表
		/// </summary>
		public static DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo)
		{
			return dal.GetList(customerToken, strWhere,pageInfo);
		}

		/// <summary>
		/// 工号是否存在
		/// <param name="proj_id">项目ID</param>
		/// <param name="isAll">是否检查该步骤所有审核人</param>
		/// </summary>
		public static bool HasEmp(string customerToken, Guid proj_id, Guid step_id, string emp_id, bool isAll)
		{
			// isAll is passed through to the dal, which decides how one employee is checked
			// against the step's auditors.
			return dal.HasEmp(customerToken, proj_id, step_id, emp_id, isAll);
		}

        /// <summary>
        /// 插入多条数据
        /// </summary>
        public static bool InsertList(string customerToken, List<TortaVia.NetTrmp.Audit.Model.EmpSelectrole> emp_list, System.Guid proj_id)
        {
            // proj_id travels apart from the rows. CopyRoleEmpByProj passes the same ProjId it
            // sets on every row in emp_list.
            return dal.InsertList(customerToken, emp_list, proj_id);
        }
        public static Boolean DeleteDelSgin(string customerToken, Guid emp_selectrole_id)
        {
            return dal.DeleteDelSgin(customerToken, emp_selectrole_id);
        }
        public static Boolean Recover(string customerToken, string strsql)
        {
            // strsql is handed to the dal as given.
            return dal.Recover(customerToken, strsql);
        }
        #endregion  BasicMethod
	}
}
