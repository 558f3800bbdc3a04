/*
 * Wraps the data-access object for the links between audit items and audit roles, keyed by an item
 * id and a role id pair. Calls pass through with the customer token. Three DeleteList overloads
 * let callers remove roles by a string list, by a Guid list under one item, or by a Guid list
 * alone. DataTableToList turns result rows into link models.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.DALFactory;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.BLL
{
	/// <summary>
	/// 审核项目审核角色关系表 业务逻辑类
	/// </summary>
	public partial class AuditInfoAuditRole
	{   
		/// <summary>
		/// Each instance gets its own data-access object from the factory.
		/// </summary>
		private readonly IInfoAuditRole dal = DataAccess.CreatDalInstace<IInfoAuditRole>();
		public AuditInfoAuditRole()
		{}

        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
		public bool Exists(string customerToken,Guid infoid,Guid roleid)
		{
            // Existence, single delete and single lookup all need both ids, because a link is
            // identified by the item and role together.
            return dal.Exists(customerToken, infoid, roleid);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
        public bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditInfoAuditRole model)
		{
            return dal.Add(customerToken, model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
        public bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.AuditInfoAuditRole model)
		{
            return dal.Update(customerToken, model);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
        public bool Delete(string customerToken, Guid infoid,Guid roleid)
		{
			
			return dal.Delete(customerToken,infoid,roleid);
		}
		/// <summary>
		/// 批量删除数据
		/// </summary>
        public bool DeleteList(string customerToken,string infoid,string roleidlist)
		{
			// The string overload hands roleidlist to the data layer unchanged, so its format is
			// whatever that layer expects.
			return dal.DeleteList(customerToken,infoid,roleidlist );
		}

        /// <summary>
        /// 批量删除数据
        /// </summary>
        public bool DeleteList(string customerToken, Guid infoid, List<Guid> roleidlist)
        {
            return dal.DeleteList(customerToken, infoid, roleidlist);
        }


        /// <summary>
        /// 批量删除数据
        /// </summary>
        public bool DeleteList(string customerToken, List<Guid> roleidlist)
        {
            // This overload takes no item id, so which links it removes is decided by the data
            // layer from the role ids alone.
            return dal.DeleteList(customerToken, roleidlist);
        }


        /// <summary>
        /// 得到数据列表
        /// </summary>
        public DataTable GetList(string customerToken, string strWhere)
		{
            return dal.GetList(customerToken, strWhere);
		}

        /// <summary>
        /// 获得前几行数据
        /// </summary>
        public DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder)
		{
            return dal.GetList(customerToken, Top, strWhere, filedOrder);
		}
		/// <summary>
		/// 获得数据列表
		/// </summary>
        public List<TortaVia.NetTrmp.Audit.Model.AuditInfoAuditRole> GetModelList(string customerToken, string strWhere)
		{
            // Builds models from the same filtered query that GetList runs.
            DataTable dt = dal.GetList(customerToken, strWhere);
            return DataTableToList(dt);
		}
        /// <summary>
        /// 转换列表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public List<Model.AuditInfoAuditRole> DataTableToList(DataTable dt)
		{
            List<TortaVia.NetTrmp.Audit.Model.AuditInfoAuditRole> modelList = new List<TortaVia.NetTrmp.Audit.Model.AuditInfoAuditRole>();
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
				TortaVia.NetTrmp.Audit.Model.AuditInfoAuditRole model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new TortaVia.NetTrmp.Audit.Model.AuditInfoAuditRole();

                    // Only the two id columns are mapped. An empty value leaves the Guid at its
                    // default, and malformed text makes new Guid throw. An empty table gives an
                    // empty list.
                    if (dt.Rows[n]["info_id"] != null && dt.Rows[n]["info_id"].ToString() != "")
                    {
                        model.InfoId = new Guid(dt.Rows[n]["info_id"].ToString());
                    }
                    if (dt.Rows[n]["role_id"] != null && dt.Rows[n]["role_id"].ToString() != "")
                    {
                        model.RoleId = new Guid(dt.Rows[n]["role_id"].ToString());
                    }

					modelList.Add(model);
				}
			}
			return modelList;
		}

		#endregion  BasicMethod
    }
}
