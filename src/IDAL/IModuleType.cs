/*
 * Declares data access for ModuleType records, which link a module code and name to an audit type.
 * Search and GetList take the same nullable filters plus paging; Search returns typed objects of
 * ModuleType or a subclass with a parameterless constructor, and GetList returns a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 模块类型的数据访问接口
    /// </summary>
    public interface IModuleType
    {
        bool Exists(string customerToken, Guid ID);
        bool Add(string customerToken, ModuleType model);
        bool Update(string customerToken, ModuleType model);
        bool Delete(string customerToken, Guid ID);
        T[] Search<T>(string customerToken, Guid? ID, int? ModuleCode, string ModuleName, bool IsSearchAuditTypeID, Guid? AuditTypeID, int? RelationType, PageInfo pageInfo) where T : ModuleType, new();
        DataTable GetList(string customerToken, Guid? ID, int? ModuleCode, string ModuleName, bool IsSearchAuditTypeID, Guid? AuditTypeID, int? RelationType, PageInfo pageInfo);
    }
}
