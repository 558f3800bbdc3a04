/*
 * Data access for the people chosen to audit one step of one project. InsertList replaces a
 * project's whole selection in one transaction, while HasEmp and Recover work through the del_sign
 * flag.
 */
using System;
using System.Collections.Generic;
using TortaVia.NetTrmp.Audit.IDAL;
using TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 项目步骤的审核人（emp_selectrole）的数据访问
    /// </summary>
    public class EmpSelectroleDal : TableDal<EmpSelectrole>, IEmpSelectrole
    {
        public EmpSelectroleDal() : base("emp_selectrole", "emp_selectrole_id") { }

        public bool DeleteByStep(string customerToken, Guid step_id, Guid proj_id)
        {
            return DeleteWhere(customerToken, "step_id = @p0 and proj_id = @p1", null, step_id, proj_id) > 0;
        }

        /// <summary>是项目该步骤的有效审核人（isAll 时已删除的也算）</summary>
        public bool HasEmp(string customerToken, Guid proj_id, Guid step_id, string emp_id, bool isAll)
        {
            // The match is on project, step and person together. With isAll false, only rows with
            // del_sign 0 count.
            return Convert.ToInt32(DbHelper.Scalar(customerToken, "select count(*) from emp_selectrole where proj_id = @p0 and step_id = @p1 and emp_id = @p2 and (@p3 or del_sign = 0)",
                proj_id, step_id, emp_id, isAll)) > 0;
        }

        /// <summary>在一个事务中删去项目原有的审核人并插入列表中的</summary>
        public bool InsertList(string customerToken, List<EmpSelectrole> emp_list, Guid proj_id)
        {
            DbHelper.InTransaction(customerToken, connection =>
            {
                // This delete removes rows for every step of the project, whatever their del_sign,
                // and then the new list is inserted on the same connection. An exception from any
                // insert rolls the delete back too. An empty list simply clears the project.
                using (var command = DbHelper.Command(connection, "delete from emp_selectrole where proj_id = @p0", proj_id))
                    command.ExecuteNonQuery();
                foreach (EmpSelectrole model in emp_list)
                    Insert(connection, customerToken, model);
            });
            // Always true: a failure surfaces as an exception, never as false.
            return true;
        }

        public bool DeleteDelSgin(string customerToken, Guid emp_selectrole_id)
        {
            return Delete(customerToken, emp_selectrole_id);
        }

        /// <summary>恢复符合条件的审核人</summary>
        public bool Recover(string customerToken, string strsql)
        {
            // An empty condition adds no where clause, so every row in the table is restored.
            return DbHelper.Execute(customerToken, "update emp_selectrole set del_sign = 0" + DbHelper.Where(strsql)) > 0;
        }
    }
}
