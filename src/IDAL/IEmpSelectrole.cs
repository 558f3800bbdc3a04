/*
 * Contract for the auditors chosen for a project step: keyed add, update, get, exists and delete,
 * lists, deletion by step and project, a person check at a project step, inserting a list for a
 * project, DeleteDelSgin and Recover.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.IDAL
{
    /// <summary>
    /// 项目步骤的审核人的数据访问接口
    /// </summary>
    public interface IEmpSelectrole
    {
        bool Exists(string customerToken, Guid emp_selectrole_id);
        bool Add(string customerToken, EmpSelectrole model);
        bool Update(string customerToken, EmpSelectrole model);
        bool Delete(string customerToken, Guid emp_selectrole_id);
        bool DeleteList(string customerToken, string emp_selectrole_idlist);
        /// <summary>
        /// Takes the step before the project, the reverse of the parameter order used by HasEmp.
        /// </summary>
        bool DeleteByStep(string customerToken, Guid step_id, Guid proj_id);
        EmpSelectrole GetModel(string customerToken, Guid emp_selectrole_id);
        DataTable GetList(string customerToken, string strWhere);
        DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder);
        DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo);
        bool HasEmp(string customerToken, Guid proj_id, Guid step_id, string emp_id, bool isAll);
        bool InsertList(string customerToken, List<EmpSelectrole> emp_list, Guid proj_id);
        bool DeleteDelSgin(string customerToken, Guid emp_selectrole_id);
        /// <summary>
        /// Recover takes SQL text rather than IDs.
        /// </summary>
        bool Recover(string customerToken, string strsql);
    }
}
