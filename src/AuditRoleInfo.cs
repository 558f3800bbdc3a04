/*
 * Passes audit-role operations through to a static data-access object and shapes the inputs and
 * outputs around it. DataTableToList turns result rows into role models, converting the is_system
 * and del_sign columns into booleans. DeleteList turns a pipe-separated id string into the quoted,
 * comma-separated list the data layer receives. The lookups for role names, a user's audit roles
 * and role data delegate directly.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.DALFactory;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.BLL
{
	/// <summary>
	/// 审核角色表 业务逻辑类
	/// </summary>
	public class AuditRoleInfo
	{
        /// <summary>
        /// Initialized once with the type and shared by every static method.
        /// </summary>
        private static readonly IRoleInfo dal = DataAccess.CreatDalInstace<IRoleInfo>();

        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
		public static bool Exists(string customerToken,Guid role_id)
		{
            return dal.Exists(customerToken,role_id);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
        public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditRoleInfo model)
		{
            return dal.Add (customerToken,model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
        public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditRoleInfo model)
		{
            return dal.Update(customerToken, model);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public static bool Delete(string customerToken,Guid role_id)
		{
			
			return dal.Delete(customerToken,role_id);
        }

        /// <summary>
		/// 获取指定角色的Model实体
        /// </summary>
        /// <param name="role_id"></param>
        /// <returns></returns>
        public static TortaVia.NetTrmp.Audit.Model.AuditRoleInfo GetModel(string customerToken, Guid role_id)
        {
            return dal.GetModel(customerToken, role_id);
        }

        /// <summary>
		/// 得到数据列表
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
        public static List<TortaVia.NetTrmp.Audit.Model.AuditRoleInfo> GetModelList(string customerToken, string strWhere)
		{
			DataTable dt = dal.GetList(customerToken,strWhere);
            return BLL.AuditRoleInfo.DataTableToList(dt);
		}
        /// <summary>
        /// 转换列表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<TortaVia.NetTrmp.Audit.Model.AuditRoleInfo> DataTableToList(DataTable dt)
		{
            List<TortaVia.NetTrmp.Audit.Model.AuditRoleInfo> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditRoleInfo>();
			// An empty table gives an empty list. Each column is copied only when its text is
			// non-empty, so database nulls keep the model defaults, and malformed Guid or date
			// text throws.
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
                TortaVia.NetTrmp.Audit.Model.AuditRoleInfo model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new TortaVia.NetTrmp.Audit.Model.AuditRoleInfo();

                    if (dt.Rows[n]["role_id"] != null && dt.Rows[n]["role_id"].ToString() != "")
					{
						model.RoleId= new Guid(dt.Rows[n]["role_id"].ToString());
					}
                    if (dt.Rows[n]["role_name"] != null && dt.Rows[n]["role_name"].ToString() != "")
					{
						model.RoleName=dt.Rows[n]["role_name"].ToString();
					}
                    if (dt.Rows[n]["role_remark"] != null && dt.Rows[n]["role_remark"].ToString() != "")
					{
						model.RoleRemark=dt.Rows[n]["role_remark"].ToString();
					}
                    if (dt.Rows[n]["is_system"] != null && dt.Rows[n]["is_system"].ToString() != "")
					{
						// is_system is true for "1" or any casing of "true". Other non-empty text
						// such as "0" or "False" gives false, and an empty value leaves the
						// default.
						if((dt.Rows[n]["is_system"].ToString()=="1")||(dt.Rows[n]["is_system"].ToString().ToLower()=="true"))
						{
							model.IsSystem = true;
						}
						else
						{
							model.IsSystem = false;
						}
					}
                    if (dt.Rows[n]["add_date"] != null && dt.Rows[n]["add_date"].ToString() != "")
					{
						model.AddDate=DateTime.Parse(dt.Rows[n]["add_date"].ToString());
					}
                    if (dt.Rows[n]["add_emp_id"] != null && dt.Rows[n]["add_emp_id"].ToString() != "")
					{
						model.AddEmpId=dt.Rows[n]["add_emp_id"].ToString();
					}
                    if (dt.Rows[n]["modify_date"] != null && dt.Rows[n]["modify_date"].ToString() != "")
					{
						model.ModifyDate=DateTime.Parse(dt.Rows[n]["modify_date"].ToString());
					}
                    if (dt.Rows[n]["modify_emp_id"] != null && dt.Rows[n]["modify_emp_id"].ToString() != "")
					{
						model.ModifyEmpId=dt.Rows[n]["modify_emp_id"].ToString();
					}
                    if (dt.Rows[n]["del_sign"] != null && dt.Rows[n]["del_sign"].ToString() != "")
                    {
                        // IsDeleted is true only when del_sign parses to 1. Other integers give
                        // false, and non-integer text makes int.Parse throw.
                        model.IsDeleted = int.Parse(dt.Rows[n]["del_sign"].ToString()) == 1;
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
            return GetList(customerToken, string.Empty);
        }
        /// <summary>
        /// 分页获取数据列表
        /// 方法说明:如果是自定义SQL语句分页，则需要指定pageInfo.CurrentTable和pageInfo.CurrentField属性，否则获取数据失败
        /// </summary>
        public static DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo)
        {
            return dal.GetList(customerToken, strWhere, pageInfo);
        }

        //方法说明:获取角色名称
        public static string GetRoleName(string customerToken,Guid role_id)
        {
            return dal.GetRoleName(customerToken, role_id);
        }

        //根据roleId删除指定角色
        public static bool DeleteList(string customerToken, string role_idlist)
        {
            // Only one trailing pipe is removed, then single quotes are stripped and each pipe
            // becomes quote-comma-quote inside outer quotes. Example: a|b| becomes a|b, then
            // a','b, then 'a','b'. An empty string yields '' and a null argument throws here.
            int lastIndex = role_idlist.LastIndexOf('|');
            if (lastIndex >= 0 && lastIndex == role_idlist.Length - 1)
                role_idlist = role_idlist.Remove(role_idlist.Length - 1, 1);
            string roleidstr = role_idlist.Replace("'", "").Replace("|", "','");
            roleidstr = string.Format("'{0}'", roleidstr);

            return dal.DeleteList(customerToken, roleidstr);
        }
        /// <summary>
        /// 返回审核角色
        /// </summary>
        /// <param name="userName">用户名称</param>
        /// <returns></returns>
        public static DataTable GetAuditRole(string customerToken,string userName)
        {
            return dal.GetAuditRole(customerToken,userName);
        }
        /// <summary>
        /// 返回角色所属的所有公司ID及姓名
        /// </summary>
        /// <param name="roleName">可以输入角色名称 为null时代表该用户拥有的所有角色</param>
        /// <param name="userName">用户名称</param>
        /// <returns></returns>
        public static DataTable GetAuditRoleData(string customerToken,string[] roleName = null, string userName = null)
        {
            return dal.GetAuditRoleData(customerToken,roleName, userName);
        }
        #endregion  BasicMethod
    }
}
