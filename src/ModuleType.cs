/*
 * Static business-layer access to ModuleType records through one IModuleType dal created when the
 * class is initialized. Single-record reads go through Search filtered by ID, and GetModelByCache
 * puts a per-process cache in front of GetModel. Search and GetList take the same optional
 * filters; Search returns typed models and GetList returns a DataTable.
 */
using TortaVia.Cache;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.BLL;
using TortaVia.NetTrmp.Common.Model;
using TortaVia.NetTrmp.Environment;
using TortaVia.NetTrmp.Audit.DALFactory;
using System;
using System.Data;

namespace TortaVia.NetTrmp.Audit.BLL
{
	public static class ModuleType
	{
		/// <summary>
		/// Static and readonly: every method here, including the cached read, uses this one
		/// instance.
		/// </summary>
		private readonly static TortaVia.NetTrmp.Audit.IDAL.IModuleType dal=TortaVia.NetTrmp.Audit.DALFactory.DataAccess.CreatDalInstace<TortaVia.NetTrmp.Audit.IDAL.IModuleType>();

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public static bool Exists(string customerToken, System.Guid ID)
		{
			return dal.Exists(customerToken, ID);
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public static bool Add(string customerToken, TortaVia.NetTrmp.Audit.Model.ModuleType model)
		{
			return dal.Add(customerToken, model);
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public static bool Update(string customerToken, TortaVia.NetTrmp.Audit.Model.ModuleType model)
		{
			return dal.Update(customerToken, model);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public static bool Delete(string customerToken, System.Guid ID)
		{
			
			return dal.Delete(customerToken, ID);
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public static TortaVia.NetTrmp.Audit.Model.ModuleType GetModel(string customerToken, System.Guid ID)
		{
            // Calls Search with only ID set, leaving every other filter null or false. Returns the
            // first match, or null when there is none.
            var items = Search<TortaVia.NetTrmp.Audit.Model.ModuleType>(customerToken, ID);
            if (items.Length > 0)
                return items[0];
            else
                return null;
		}

        /// <summary>
        /// 得到一个对象实体（缓存）
        /// </summary>
        public static TortaVia.NetTrmp.Audit.Model.ModuleType GetModelByCache(string customerToken, System.Guid ID)
        {
            // The key holds customerToken as well as the id, so each customer's module is cached apart.
            string CacheKey = "ModuleTypeModel-" + customerToken + "-" + ID;
            // The 'as' cast turns a cached value of any other type into a miss, after which the
            // record is read again and inserted under the same key.
            TortaVia.NetTrmp.Audit.Model.ModuleType objModel = NetTrmpEnvironment.InProcessCache.Get(CacheKey) as TortaVia.NetTrmp.Audit.Model.ModuleType;
            if (objModel == null)
            {
                objModel = GetModel(customerToken, ID);
                // Only non-null results are cached, so an unknown ID is searched again on every
                // call.
                if (objModel != null)
                    NetTrmpEnvironment.InProcessCache.Insert(CacheKey, objModel);
            }
            return objModel;
        }
        /// <summary>
        /// 检索输入条件的所有巡检制度
        /// </summary>
        /// <param name="customerToken">客户标识</param>
        /// <param name="ID">巡检序号</param>
        /// <param name="ModuleCode">多余字段</param>
        /// <param name="ModuleName">巡检名称</param>
        /// <param name="IsSearchAuditTypeID">是否检查AuditTypeID(防止遗漏)</param>
        /// <param name="AuditTypeID">审批流程类型</param>
        /// <param name="RelationType">关系类别</param>
        /// <param name="pageInfo">页码设置</param>
        /// <returns></returns>
        public static T[] Search<T>(string customerToken, Guid? ID = null,
            int? ModuleCode = null, string ModuleName = null,
            bool IsSearchAuditTypeID = false, Guid? AuditTypeID = null,
            int? RelationType = null, PageInfo pageInfo = null)
            where T : TortaVia.NetTrmp.Audit.Model.ModuleType, new()
        {
            // T must derive from ModuleType and have a parameterless constructor, so results come
            // back as the caller's own subtype. Null filters and a null pageInfo are passed to the
            // dal unchanged.
            return dal.Search<T>(customerToken, ID, ModuleCode, ModuleName, IsSearchAuditTypeID, AuditTypeID, RelationType, pageInfo);
        }
        /// <summary>
        /// 检索输入条件的所有巡检制度
        /// </summary>
        /// <param name="customerToken">客户标识</param>
        /// <param name="ID">巡检序号</param>
        /// <param name="ModuleCode">多余字段</param>
        /// <param name="ModuleName">巡检名称</param>
        /// <param name="IsSearchAuditTypeID">是否检查AuditTypeID(防止遗漏)</param>
        /// <param name="AuditTypeID">审批流程类型</param>
        /// <param name="RelationType">关系类别</param>
        /// <param name="pageInfo">页码设置</param>
        /// <returns></returns>
        public static DataTable GetList(string customerToken, Guid? ID = null,
            int? ModuleCode = null, string ModuleName = null,
            bool IsSearchAuditTypeID = false, Guid? AuditTypeID = null,
            int? RelationType = null, PageInfo pageInfo = null)
        {
            // Same filters as Search, but the raw DataTable from the dal is returned without any
            // mapping to models.
            return dal.GetList(customerToken, ID, ModuleCode, ModuleName, IsSearchAuditTypeID, AuditTypeID, RelationType, pageInfo);
        }
    }
}
