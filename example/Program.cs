/*
 * Runs one contract through a two-step audit against the demo customer's database. Main first
 * seeds the contract table, companies and people. It then builds the configuration in dependency
 * order: an audit type, a role with two members, a flow whose two steps both use that role, and a
 * flow-type row linking the type to the flow for this year. Finally it submits a contract row, has
 * each role member pass one step, and prints the state after every action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IAuditable = TortaVia.NetTrmp.Audit.BLL.IAuditable;
using IAuditBase = TortaVia.NetTrmp.Audit.Model.IAuditBase;
using TortaVia.NetTrmp.Audit.DAL;
using static TortaVia.NetTrmp.Audit.Model.Constants;

namespace TortaVia.NetTrmp.Audit.Example
{
    /// <summary>
    /// The caller's resource: a contract that needs approval.
    /// </summary>
    public class Contract : IAuditBase
    {
        public string Title { get; set; }
        public string WarningUrl { get; set; }
    }

    /// <summary>
    /// The caller's BLL class for contracts, handed to the library.
    /// </summary>
    public class ContractBll : IAuditable
    {
        /// <summary>
        /// Builds the audit model from the project id alone: projCompany is unused and Title stays
        /// null, so WarningUrl, of the form /contract/&lt;id&gt;, is the only value set.
        /// </summary>
        public IAuditBase GetAuditModel(Guid proj_id, string projCompany)
        {
            return new Contract { WarningUrl = "/contract/" + proj_id };
        }

        public void OnAuditCompleted(Guid proj_id, Guid type_id, string projCompany)
        {
            Console.WriteLine("OnAuditCompleted: contract " + proj_id + " is approved");
        }
    }

    public static class Program
    {
        /// <summary>
        /// The customer token passed to every DbHelper and BLL call. DbHelper.Open uses it to pick
        /// the connection string, and it matches the customer_token written into the seeded company
        /// rows.
        /// </summary>
        private const string Token = "demo";

        private static object Sql(string sql, params object[] args)
        {
            return DbHelper.Scalar(Token, sql, args);
        }

        /// <summary>
        /// Prints the status text of the contract's audit project beside the raw audit_state
        /// column, so the two can be compared after each action. The approver map and the
        /// auto-approver flag are discarded.
        /// </summary>
        private static void Show(string after, Guid contract)
        {
            Dictionary<string, string> emps;
            bool autoEmpExist;
            Console.WriteLine("{0}: status '{1}', contract audit_state {2}", after,
                BLL.AuditProj.GetAuditStatusString(Token, contract, out emps, out autoEmpExist), Sql("select audit_state from contract where id = @p0", contract));
        }

        public static void Main()
        {
            // The caller's own resource table and the platform's people and companies.
            Sql("create table if not exists contract (id uuid primary key, title varchar(200), audit_state integer not null default 0)");
            // on conflict do nothing lets the example run again over existing rows. HQ:East falls
            // inside HQ's range under the colon prefix rule in DbHelper.Covers.
            Sql("insert into company (company_id, company_name, customer_token) values ('HQ', '总部', 'demo'), ('HQ:East', '华东分公司', 'demo') on conflict do nothing");
            Sql("insert into people (username, name, email, company_id) values ('zhang', '张三', 'zhang@example.com', 'HQ'), ('li', '李四', 'li@example.com', 'HQ'),"
                + " ('wang', '王五', null, 'HQ:East') on conflict do nothing");

            // Configuration: an audit type, a role with two members, a flow with two steps for this year.
            int year = DateTime.Now.Year;
            var type = new Model.AuditTypeInfo { TypeId = Guid.NewGuid(), UTypeId = new Random().Next(1000, int.MaxValue), TypeName = "合同审核", AddEmpId = "admin", AddDate = DateTime.Now };
            BLL.AuditTypeInfo.Add(Token, type);
            var role = new Model.AuditRoleInfo { RoleId = Guid.NewGuid(), RoleName = "合同审核人", AddDate = DateTime.Now };
            BLL.AuditRoleInfo.Add(Token, role);
            // AddBatch takes each member's company from the people table. Both members are in HQ
            // in the seeded rows, and that range also covers the submitting branch HQ:East.
            BLL.AuditEmpRole.AddBatch(Token, role.RoleId, "admin", new[] { "zhang", "li" });
            var flow = new Model.AuditFlowInfo { FlowId = Guid.NewGuid(), FlowName = "合同两级审核", AddDate = DateTime.Now };
            BLL.AuditFlowInfo.Add(Token, flow);
            string[] actions = { "部门审核", "总部审核" };
            // Each action gets its own step in the one flow. StepOrderNo runs 1 then 2, which
            // fixes the order of the two levels, and both steps use the same role.
            for (int i = 0; i < actions.Length; i++)
            {
                var action = new Model.AuditActionInfo { ActionId = Guid.NewGuid(), ActionName = actions[i], AddDate = DateTime.Now };
                BLL.AuditActionInfo.Add(Token, action);
                BLL.AuditStepInfo.Add(Token, new Model.AuditStepInfo { StepId = Guid.NewGuid(), FlowId = flow.FlowId, ActionId = action.ActionId, RoleId = role.RoleId, StepOrderNo = i + 1, StepRepeatNo = 1, AddDate = DateTime.Now });
            }
            BLL.AuditFlowType.Add(Token, new Model.AuditFlowType { FlowTypeId = Guid.NewGuid(), TypeId = type.TypeId, FlowId = flow.FlowId, YearInfo = year, AddDate = DateTime.Now });

            // Submit one contract from the east branch, then audit it to the end.
            var contract = new Contract { Title = "采购合同" };
            Guid id = Guid.NewGuid();
            Sql("insert into contract (id, title) values (@p0, @p1)", id, contract.Title);
            // TableName, KeyName and AuditName name the contract table, its key column and its
            // status column. AuditDal.SetProjAuditResult splices them into its update statement.
            var proj = new Model.AuditProj { ProjId = id, ProjName = contract.Title, CompanyId = "HQ:East", TypeId = type.TypeId, TableName = "contract", KeyName = "id", AuditName = "audit_state", YearInfo = year, AddEmpId = "wang" };
            string error;
            if (!BLL.Audit.OnSubmit(Token, proj, contract, typeof(ContractBll), out error))
                throw new InvalidOperationException(error);
            Show("submitted by wang", id);
            foreach (string reviewer in new[] { "zhang", "li" })
            {
                // The project is read again before each step, so AuditStep works from the state
                // the previous pass saved rather than from a stale model.
                BLL.Audit.AuditStep(Token, BLL.AuditProj.GetModel(Token, id), reviewer, "同意", StepResult.Pass, new ContractBll());
                Show("passed by " + reviewer, id);
            }

            Thread.Sleep(1000); // the mails go out on background threads
            foreach (string folder in new[] { "mail", "messages" })
            {
                string path = Path.Combine(AppContext.BaseDirectory, folder);
                Console.WriteLine("{0}: {1} files in {2}", folder, Directory.Exists(path) ? Directory.GetFiles(path, "*", SearchOption.AllDirectories).Length : 0, path);
            }
        }
    }
}
