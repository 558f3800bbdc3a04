/*
 * Declares data access for AuditFlowType records, which tie an audit type to a flow for one year.
 * Beside add, update, delete and reads by id, it looks records up by type and year, finds the
 * earliest year and copies between two years. Every member takes a customer token first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 审核类型的年度流程的数据访问接口
    /// </summary>
    public interface IFlowType
    {
        bool Exists(string customerToken, Guid flow_type_id);
        bool Add(string customerToken, AuditFlowType model);
        bool Update(string customerToken, AuditFlowType model);
        bool Delete(string customerToken, Guid flow_type_id);
        bool DeleteList(string customerToken, string flow_type_idlist);
        AuditFlowType GetModel(string customerToken, Guid flow_type_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        Guid HasType(string customerToken, int year, Guid type_id);
        int GetMinYear(string customerToken);
        List<AuditFlowType> GetModelList(string customerToken, Guid type_id, int year);
        /// <summary>
        /// Takes the same type and year as GetModelList plus a resource string;
        /// AuditFlowType.Filter holds each record's Name`value conditions, and an empty Filter
        /// means all.
        /// </summary>
        List<AuditFlowType> GetAppropriateModelList(string customerToken, Guid typeId, int year, string resource);
        bool CopyFlowType(string customerToken, int iCurYear, int iPrevYear, string sCurUserName);
    }
}
