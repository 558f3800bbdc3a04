/*
 * Declares data access for audit projects (AuditProj), each linked to a type, flow, step and role
 * by Guid. Beside add, update, delete and reads, it returns a project's name, its people for the
 * present, next and previous step, a project's audit view, and projects to consult for an
 * employee. Every member takes a customer token first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 审核项目的数据访问接口
    /// </summary>
    public interface IProj
    {
        bool Exists(string customerToken, Guid proj_id);
        bool Add(string customerToken, AuditProj model);
        bool Update(string customerToken, AuditProj model);
        bool Delete(string customerToken, Guid proj_id);
        bool DeleteList(string customerToken, string proj_idlist);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        AuditProj GetModel(string customerToken, Guid proj_id, bool hasAll);
        string GetProjName(string customerToken, Guid proj_id);
        /// <summary>
        /// Takes the whole AuditProj rather than its id, so the caller passes a model it has
        /// already loaded.
        /// </summary>
        DataTable GetNowPeople(string customerToken, AuditProj proj);
        DataTable GetProjsToConsult(string customerToken, string emp_id);
        DataTable GetAuditViewOfProj(string customerToken, Guid proj_id, Guid flow_id, Guid step_id);
        string[] GetNextAuditPeopleList(string customerToken, Guid proj_id);
        string[] GetPrevAuditPeopleList(string customerToken, Guid proj_id);
    }
}
