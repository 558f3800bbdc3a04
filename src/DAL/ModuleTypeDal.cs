/*
 * Data access for module types, where one parameterised query serves every combination of search
 * options. Each nullable argument is tested in SQL, so a null turns its condition off. Search maps
 * the rows to any ModuleType subtype.
 */
using System;
using System.Data;
using System.Linq;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 模块类型（audit_module_type）的数据访问
    /// </summary>
    public class ModuleTypeDal : TableDal<ModuleType>, IModuleType
    {
        public ModuleTypeDal() : base("audit_module_type", "id", null) { }

        public T[] Search<T>(string customerToken, Guid? ID, int? ModuleCode, string ModuleName, bool IsSearchAuditTypeID, Guid? AuditTypeID, int? RelationType, PageInfo pageInfo) where T : ModuleType, new()
        {
            return GetList(customerToken, ID, ModuleCode, ModuleName, IsSearchAuditTypeID, AuditTypeID, RelationType, pageInfo).Rows.Cast<DataRow>().Select(ToModel<T>).ToArray();
        }

        /// <summary>
        /// 按给出的条件检索（null 为不限；名称为包含；IsSearchAuditTypeID 时审核类型须相同，null 为未设审核类型）
        /// </summary>
        public DataTable GetList(string customerToken, Guid? ID, int? ModuleCode, string ModuleName, bool IsSearchAuditTypeID, Guid? AuditTypeID, int? RelationType, PageInfo pageInfo)
        {
            // Casts such as @p0::uuid give the NULL parameters a type. ToDb sends a Guid.Empty ID
            // or AuditTypeID as NULL, so those act like null. is not distinct from matches NULL to
            // NULL, so with IsSearchAuditTypeID true and no AuditTypeID, only rows without an
            // audit type are returned.
            const string sql = "select * from audit_module_type where (@p0::uuid is null or id = @p0) and (@p1::integer is null or module_code = @p1)"
                + " and (@p2::text is null or module_name like '%' || @p2 || '%') and (not @p3 or audit_type_id is not distinct from @p4::uuid)"
                + " and (@p5::integer is null or relation_type = @p5)";
            // Results are always ordered by module_code, then module_name.
            return DbHelper.Page(customerToken, sql, "module_code, module_name", pageInfo, ID, ModuleCode, ModuleName, IsSearchAuditTypeID, AuditTypeID, RelationType);
        }
    }
}
