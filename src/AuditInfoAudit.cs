/*
 * Wraps the data-access object for change-item audit records: each call passes the customer token
 * and its arguments straight through, and table results are turned into model objects. Each
 * instance gets its own data-access object from the factory when it is constructed. GetModel can
 * attach the record's role list with a second query. GetModelList runs the filtered list query and
 * hands the table to DataTableToList, which copies each non-empty column into a new model.
 */
using TortaVia.NetTrmp.Audit.DALFactory;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using System;
using System.Collections.Generic;
using System.Data;
namespace TortaVia.NetTrmp.Audit.BLL
{
	/// <summary>
	/// 变更项目审核表 业务逻辑类
	/// </summary>
	public partial class AuditInfoAudit
	{   
		/// <summary>
		/// Created per instance by the generic factory, so two AuditInfoAudit objects do not share
		/// a data-access object.
		/// </summary>
		private readonly IInfoAudit dal = DataAccess.CreatDalInstace<IInfoAudit>();
		public AuditInfoAudit()
		{}

        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
		public bool Exists(string customerToken,Guid info_id)
		{
            return dal.Exists(customerToken, info_id);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
        public bool Add(string customerToken, Model.AuditInfoAudit model)
		{
            return dal.Add(customerToken, model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
        public bool Update(string customerToken, Model.AuditInfoAudit model)
		{
            return dal.Update(customerToken, model);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(string customerToken,Guid info_id)
		{
			
			return dal.Delete(customerToken,info_id);
		}
		/// <summary>
		/// 批量删除数据
		/// </summary>
		public bool DeleteList(string customerToken,string info_idlist )
		{
			return dal.DeleteList(customerToken,info_idlist );
		}


        /// <summary>
        /// 获取对象模型
        /// </summary>
        /// <returns></returns>
        public Model.AuditInfoAudit GetModel(string customerToken, Guid info_id, bool loadRoles = false)
        {
            // The role list is fetched only when a record was found and loadRoles is true;
            // otherwise listRoles keeps whatever the model sets by default.
            Model.AuditInfoAudit model = dal.GetModel(customerToken, info_id);
            if (model != null && loadRoles)
            {
                model.listRoles = dal.GetRoleList(customerToken, info_id);
            }

            return model;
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
        public List<Model.AuditInfoAudit> GetModelList(string customerToken, string strWhere)
		{
            // Reuses the plain list query, so the same strWhere rules apply as for GetList.
            DataTable dt = dal.GetList(customerToken, strWhere);
            return DataTableToList(dt);
		}
        /// <summary>
        /// 转换列表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public List<Model.AuditInfoAudit> DataTableToList(DataTable dt)
		{
            List<Model.AuditInfoAudit> modelList = new List<Model.AuditInfoAudit>();
			// An empty table yields an empty list, not null; a null table throws on this line.
			int rowsCount = dt.Rows.Count;
			if (rowsCount > 0)
			{
                Model.AuditInfoAudit model;
				for (int n = 0; n < rowsCount; n++)
				{
					model = new Model.AuditInfoAudit();

                    // A column is copied only when its text is non-empty. DBNull prints as an
                    // empty string, so database nulls leave the model's default. A column absent
                    // from the table makes the indexer throw.
                    if (dt.Rows[n]["info_id"] != null && dt.Rows[n]["info_id"].ToString() != "")
                    {
                        model.InfoId = new Guid(dt.Rows[n]["info_id"].ToString());
                    }
                    if (dt.Rows[n]["info_name"] != null && dt.Rows[n]["info_name"].ToString() != "")
                    {
                        model.InfoName = dt.Rows[n]["info_name"].ToString();
                    }
                    if (dt.Rows[n]["add_emp_id"] != null && dt.Rows[n]["add_emp_id"].ToString() != "")
                    {
                        model.AddEmpId = dt.Rows[n]["add_emp_id"].ToString();
                    }
                    if (dt.Rows[n]["add_date"] != null && dt.Rows[n]["add_date"].ToString() != "")
                    {
                        // DateTime.Parse, int.Parse and new Guid throw a FormatException on
                        // malformed text, which aborts the whole conversion.
                        model.AddDate = DateTime.Parse(dt.Rows[n]["add_date"].ToString());
                    }
                    if (dt.Rows[n]["del_sign"] != null && dt.Rows[n]["del_sign"].ToString() != "")
                    {
                        model.DelSign = int.Parse(dt.Rows[n]["del_sign"].ToString());
                    }
                    if (dt.Rows[n]["bll_typefullname"] != null && dt.Rows[n]["bll_typefullname"].ToString() != "")
                    {
                        model.BllTypeFullName = dt.Rows[n]["bll_typefullname"].ToString();
                    }
                    if (dt.Rows[n]["bll_assembly"] != null && dt.Rows[n]["bll_assembly"].ToString() != "")
                    {
                        model.BllAssembly = dt.Rows[n]["bll_assembly"].ToString();
                    }
					modelList.Add(model);
				}
			}
			return modelList;
		}

		#endregion  BasicMethod
    }
}
