/*
 * Business layer for audit action records. Exists, add, update, fetch, list, paged list and delete
 * requests go straight to one IActionInfo data-access instance created for the class, always with
 * the caller's customerToken. Two methods do their own work: DataTableToList maps the rows of a
 * list query into model objects, and DeleteList turns a pipe-separated id string into a quoted
 * list for a batch delete.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TortaVia.NetTrmp.Common.Model; 
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Audit.IDAL;

namespace TortaVia.NetTrmp.Audit.BLL
{
	/// <summary>
	/// 审核动作业务类
	/// </summary>
	public class AuditActionInfo
	{
       /// <summary>
       /// Shared by all static methods and created once, when the class is first used.
       /// </summary>
       private static readonly IActionInfo dal = DALFactory.DataAccess.CreatDalInstace<IActionInfo>();

      
		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public static bool Exists(string customerToken, Guid action_id)
		{
			return dal.Exists(customerToken,action_id);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditActionInfo model)
		{
			return dal.Add(customerToken,model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditActionInfo model)
		{
			return dal.Update(customerToken,model);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public static TortaVia.NetTrmp.Audit.Model.AuditActionInfo GetModel(string customerToken, Guid action_id)
		{
			return dal.GetModel(customerToken,action_id);
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public static DataTable GetList(string customerToken, string strWhere)
		{
			return dal.GetList(customerToken,strWhere);
		}
		/// <summary>
		/// 获得前几行数据
		/// </summary>
		public static DataTable GetList(string customerToken, int Top,string strWhere,string filedOrder)
		{
			return dal.GetList(customerToken,Top,strWhere,filedOrder);
		}

		/// <summary>
		/// 获取所有动作信息列表
		/// </summary>
		/// <returns></returns>
		public static List<TortaVia.NetTrmp.Audit.Model.AuditActionInfo> GetModelList(string customerToken, string strWhere)
		{
			// strWhere is handed to the data layer unchanged, and the resulting table is converted
			// row by row.
			DataTable dt = dal.GetList(customerToken,strWhere);
			return DataTableToList(dt);
		}
		/// <summary>
		/// 转换列表
		/// </summary>
		public static List<TortaVia.NetTrmp.Audit.Model.AuditActionInfo> DataTableToList(DataTable dt)
		{
			List<TortaVia.NetTrmp.Audit.Model.AuditActionInfo> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditActionInfo>();
			// An empty table gives an empty list, not null.
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
				TortaVia.NetTrmp.Audit.Model.AuditActionInfo model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new TortaVia.NetTrmp.Audit.Model.AuditActionInfo();
					// Each column is read through ToString, so a DBNull value reads as empty and
					// leaves that property at its default. Every column named here must exist in
					// the table, or the indexer throws.
					if (dt.Rows[n]["action_id"].ToString() != "")
					{
						// Non-empty values are parsed strictly: a malformed Guid, number or date
						// throws and ends the whole conversion, and DateTime.Parse uses the
						// current culture.
						model.ActionId = new Guid(dt.Rows[n]["action_id"].ToString());
					}
					if (dt.Rows[n]["action_name"].ToString() != "")
					{
					model.ActionName= dt.Rows[n]["action_name"].ToString();
					}
					if (dt.Rows[n]["action_remark"].ToString() != "")
					{
					model.ActionRemark= dt.Rows[n]["action_remark"].ToString();
					}
					if (dt.Rows[n]["order_no"].ToString() != "")
					{
						model.OrderNo=int.Parse(dt.Rows[n]["order_no"].ToString());
					}
					if (dt.Rows[n]["is_system"].ToString() != "")
					{
						// "1", or "true" in any letter case, gives true; any other non-empty text,
						// such as "0" or "false", gives false.
						if ((dt.Rows[n]["is_system"].ToString()=="1")||(dt.Rows[n]["is_system"].ToString().ToLower()=="true"))
						{
						model.IsSystem= true;
						}
						else
						{
							model.IsSystem= false;
						}
					}
					if (dt.Rows[n]["add_emp_id"].ToString() != "")
					{
					model.AddEmpId= dt.Rows[n]["add_emp_id"].ToString();
					}
					if (dt.Rows[n]["add_date"].ToString() != "")
					{
						model.AddDate=DateTime.Parse(dt.Rows[n]["add_date"].ToString());
					}
					if (dt.Rows[n]["modify_emp_id"].ToString() != "")
					{
					model.ModifyEmpId= dt.Rows[n]["modify_emp_id"].ToString();
					}
					if (dt.Rows[n]["modify_date"].ToString() != "")
					{
						model.ModifyDate=DateTime.Parse(dt.Rows[n]["modify_date"].ToString());
					}
					if (dt.Rows[n]["del_sign"].ToString() != "")
					{
						model.DelSign=int.Parse(dt.Rows[n]["del_sign"].ToString());
					}
					if (dt.Rows[n]["del_emp_id"].ToString() != "")
					{
					model.DelEmpId= dt.Rows[n]["del_emp_id"].ToString();
					}
					modelList.Add(model);
				}
			}
			return modelList;
		}

		/// <summary>
		/// 获得全部数据列表
		/// </summary>
		public static DataTable GetAllList(string customerToken)
		{
			return GetList(customerToken,string.Empty);
		}
		
		/// <summary>
		/// 获得数据列表_分页
		/// </summary>
		public static DataTable GetList(string customerToken, string strWhere,PageInfo pageInfo)
		{
			return dal.GetList(customerToken,strWhere,pageInfo);
		}
		
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public static bool Delete(string customerToken, Guid action_id,string del_emp_id)
		{			
			return dal.Delete(customerToken,action_id,del_emp_id);
		}

        /// <summary>
        /// 批量删除动作信息
        /// </summary>
        public static bool DeleteList(string customerToken, string action_idlist, string del_emp_id)
		{
			// Turns "a|b|" into 'a','b'. One trailing pipe is removed, single quotes are stripped
			// from the ids, each pipe becomes ',' and the whole string is wrapped in quotes. An
			// empty input becomes '' and a null input throws.
			int lastIndex = action_idlist.LastIndexOf('|');
			//如果以|结尾，则去掉
			if (lastIndex >= 0 && lastIndex == action_idlist.Length - 1) action_idlist = action_idlist.Remove(action_idlist.Length - 1, 1);
			string idlist = action_idlist.Replace("'", "").Replace("|", "','");
			idlist = string.Format("'{0}'", idlist);
			return dal.DeleteList(customerToken,idlist,del_emp_id);
		}

        /// <summary>
        /// 得到最大排序的值，如果为0。则返回1
        /// </summary>
        public static int GetMaxOrderNo(string customerToken)
        {
            return dal.GetMaxOrderNo(customerToken);
        }


        /// <summary>
        /// Single lookup of an action's name by id, passed straight to the data layer.
        /// </summary>
        public static string GetActionName(string customerToken, Guid action_id)
        {
            return dal.GetActionName(customerToken,action_id);
        }
    }
}
