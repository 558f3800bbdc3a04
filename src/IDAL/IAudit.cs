/*
 * Contract for queries across audit tables: the count and list of items a person must audit, paged
 * audit types with their flows, and writing an audit result into a named table and key column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 审核的数据访问接口
    /// </summary>
    public interface IAudit
    {
        int GetCountToAudit(string customerToken, string emp_id);
        DataTable GetToAuditList(string customerToken, string emp_id);
        DataTable GetFlowInfoOfAuditType(string customerToken, int year, string type_name, DateTime config_date, PageInfo pageInfo);
        bool SetProjAuditResult(string customerToken, string tableName, string keyName, Guid projId, string auditName, int result);
    }
}
