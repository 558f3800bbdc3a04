/*
 * Static business layer over an IProc data-access object: each method passes its customer token
 * and arguments to one shared dal instance and returns that result. The instance is created once,
 * when the class is first used. Query methods return raw DataTables. GetModelList and
 * GetAuditResult instead pass their table through DataTableToList, which builds AuditProc models
 * column by column. No method checks or changes its arguments first.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.DALFactory;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;
using static TortaVia.NetTrmp.Audit.Model.Constants;

namespace TortaVia.NetTrmp.Audit.BLL
{
	/// <summary>
	/// 业务逻辑类AuditProc 的摘要说明。
	/// </summary>
	public class AuditProc
	{
		/// <summary>
		/// One static instance serves every call, so any state it keeps is shared across all
		/// callers and customer tokens.
		/// </summary>
		private static readonly IProc dal = DataAccess.CreatDalInstace<IProc>();
		/// <summary>
		/// The constructor does no work, since every member is static and reaches the data layer
		/// through dal.
		/// </summary>
		public AuditProc()
		{}
		#region  BasicMethod

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public static bool Exists(string customerToken,Guid proc_id)
		{
			return dal.Exists(customerToken,proc_id);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public static bool Add(string customerToken,TortaVia.NetTrmp.Audit.Model.AuditProc model)
		{
			return dal.Add(customerToken,model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public static bool Update(string customerToken,TortaVia.NetTrmp.Audit.Model.AuditProc model)
		{
			return dal.Update(customerToken,model);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public static bool Delete(string customerToken,Guid proc_id)
		{
			
			return dal.Delete(customerToken,proc_id);
		}
		/// <summary>
		/// 批量删除数据
		/// </summary>
		public static bool DeleteList(string customerToken,string proc_idlist )
		{
			// The ids arrive as one string, and its format is whatever dal.DeleteList accepts.
			return dal.DeleteList(customerToken,proc_idlist );
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public static TortaVia.NetTrmp.Audit.Model.AuditProc GetModel(string customerToken,Guid proc_id)
		{
			
			return dal.GetModel(customerToken,proc_id);
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
        public static DataTable GetList(string customerToken, string strWhere)
		{
			// strWhere is handed to the data layer unchanged; GetAllList passes string.Empty here
			// as its filter.
			return dal.GetList(customerToken,strWhere);
		}
        /// <summary>
        /// 获得前几行数据
        /// </summary>
        public static DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder)
        {
            return dal.GetList(customerToken,Top, strWhere, filedOrder);
        }
		/// <summary>
		/// 获得数据列表
		/// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditProc> GetModelList(string customerToken, string strWhere)
		{
			DataTable dt = dal.GetList(customerToken,strWhere);
			// The table from the two-argument GetList goes straight to DataTableToList, so it must
			// carry every column that method reads.
			return DataTableToList(dt);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditProc> DataTableToList(DataTable dt)
		{
            List<TortaVia.NetTrmp.Audit.Model.AuditProc> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditProc>();
			// An empty table yields an empty list rather than null; a null table throws here when
			// Rows is read.
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
				TortaVia.NetTrmp.Audit.Model.AuditProc model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new TortaVia.NetTrmp.Audit.Model.AuditProc();
					// Each column is copied only when its text is non-empty, so a DBNull value,
					// whose ToString is empty, leaves the model's default in place. Non-empty text
					// that does not parse makes the Guid constructor, int.Parse or DateTime.Parse
					// throw and ends the whole conversion. A missing column throws at the indexer.
					if(dt.Rows[n]["proc_id"].ToString()!="")
					{
						model.ProcId= new Guid(dt.Rows[n]["proc_id"].ToString());
					}
					if(dt.Rows[n]["proj_id"].ToString()!="")
					{
                        model.ProjId = new Guid(dt.Rows[n]["proj_id"].ToString());
					}
					if(dt.Rows[n]["step_id"].ToString()!="")
					{
						model.StepId= new Guid(dt.Rows[n]["step_id"].ToString());
					}
					if(dt.Rows[n]["role_id"].ToString()!="")
					{
						model.RoleId= new Guid(dt.Rows[n]["role_id"].ToString());
					}
					if(dt.Rows[n]["step_num"].ToString()!="")
					{
						// The text is parsed as a whole number, so "3" gives StepNum 3, while
						// "3.0" throws.
						model.StepNum=int.Parse(dt.Rows[n]["step_num"].ToString());
					}
					if(dt.Rows[n]["step_emp_id"].ToString()!="")
					{
						model.StepEmpId=dt.Rows[n]["step_emp_id"].ToString();
					}
					if(dt.Rows[n]["step_company_id"].ToString()!="")
					{
						model.StepCompanyId=dt.Rows[n]["step_company_id"].ToString();
					}
					if(dt.Rows[n]["step_note"].ToString()!="")
					{
						model.StepNote=dt.Rows[n]["step_note"].ToString();
					}
					if(dt.Rows[n]["step_result"].ToString()!="")
					{
						model.StepResult=int.Parse(dt.Rows[n]["step_result"].ToString());
					}
					if(dt.Rows[n]["step_time"].ToString()!="")
					{
                        // DateTime.Parse reads the text under the current culture, the same
                        // culture that ToString used to produce it.
                        model.StepTime = DateTime.Parse(dt.Rows[n]["step_time"].ToString());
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
			// Passing string.Empty relies on the data layer treating an empty filter as no
			// condition.
			return GetList(customerToken,string.Empty);
		}

		#endregion  BasicMethod

        /// <summary>
        /// 带分页的查询审批历史数据
        /// </summary>
        public static DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo)
        {
            return dal.GetList(customerToken, strWhere,pageInfo);
        }

        /// <summary>
        /// Internal, so only code in this assembly can ask for the highest step number of a project
        /// step.
        /// </summary>
        internal static int GetMaxStepNum(string customerToken, Guid proj_id, Guid step_id)
        {
            return dal.GetMaxStepNum(customerToken,proj_id, step_id);
        }

        /// <summary>
		/// 带分页的查询审批历史数据
		/// </summary>
        public static DataTable GetAuditHistory(string customerToken, string emp_id, string strWhere, PageInfo pageInfo)
		{
            return dal.GetAuditHistory(customerToken,emp_id,strWhere,pageInfo);
		}

        public static int GetMinYear(string customerToken,string cur_emp_id)
        {
            return dal.GetMinYear(customerToken,cur_emp_id);
        }
		/// <summary>
		 /// 带分页的查询审批历史数据
		 /// </summary>
        public static DataTable GetAuditHistory(string customerToken,TortaVia.NetTrmp.Audit.Model.Constants.StepResult step_result, string emp_id, int year, PageInfo pageInfo)
		 {
            return dal.GetAuditHistory(customerToken, step_result, emp_id,year, pageInfo);
		 }
        /// <summary>
        /// 为撤销工程造价添加编制审核取消步骤
        /// </summary>
        public static bool AddProcForCancel(string customerToken, Guid gProjID, string sCurUsername)
        {
            return dal.AddProcForCancel(customerToken, gProjID, sCurUsername);
        }

        /// <summary>
        /// All eight filters are forwarded as given, and the data layer decides how auditType and
        /// audtiState are matched.
        /// </summary>
        public static DataTable GetAuditHistory(string customerToken, string username, DateTime starDate, DateTime endDate, string auditType, string searchText, int audtiState, PageInfo pageInfo)
        {
            return dal.GetAuditHistory(customerToken, username, starDate, endDate, auditType, searchText, audtiState, pageInfo);
        }

        /// <summary>
        /// 获取工程的审批历史
        /// </summary>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditProc> GetAuditResult(string customerToken, Guid projId)
        {
            DataTable dt = dal.GetAuditResult(customerToken, projId);
            // The audit-result table is mapped with the same column reads as GetModelList, so it
            // needs the same column names.
            return DataTableToList(dt);
        }
    }
}
