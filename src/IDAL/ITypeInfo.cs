/*
 * Declares data access for audit types (AuditTypeInfo), which carry two keys: the Guid type_id and
 * the int u_type_id. Exists, GetModel and Delete each have one overload per key, GetTypeID maps
 * the int key to the Guid, and every delete takes the deleting employee's id. Every member takes a
 * customer token first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 审核类型的数据访问接口
    /// </summary>
    public interface ITypeInfo
    {
        bool Exists(string customerToken, Guid type_id);
        bool Add(string customerToken, AuditTypeInfo model);
        bool Update(string customerToken, AuditTypeInfo model);
        bool Exists(string customerToken, int u_type_id);
        AuditTypeInfo GetModel(string customerToken, Guid type_id);
        AuditTypeInfo GetModel(string customerToken, int u_type_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        /// <summary>
        /// Filters by type name and year with paging, beside the overloads that take a free
        /// strWhere condition.
        /// </summary>
        DataTable GetList(string customerToken, string typeName, int year, PageInfo pageInfo);
        bool Delete(string customerToken, Guid type_id, string del_emp_id);
        bool Delete(string customerToken, int u_type_id, string del_emp_id);
        bool DeleteList(string customerToken, string type_idlist, string del_emp_id);
        Guid GetTypeID(string customerToken, int u_type_id);
        string GetTypeName(string customerToken, Guid type_id);
        DataTable GetAuditStepByType(string customerToken, Guid auditTypeId, int yearInfo);
    }
}
