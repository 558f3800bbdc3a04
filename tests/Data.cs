/*
 * Creates test rows with fresh ids and returns their keys so tests can wire them together.
 * Companies and people go in by raw SQL through Sql. Types, actions, flows, steps, roles, role
 * members and flow-type links go through the BLL Add methods. Every call uses Token, which is also
 * written into each company's customer_token column.
 */
using System;
using System.Data;
using TortaVia.NetTrmp.Audit.BLL;
using TortaVia.NetTrmp.Audit.DAL;
using M = TortaVia.NetTrmp.Audit.Model;

namespace TortaVia.NetTrmp.Audit.Tests
{
    /// <summary>
    /// Test data with fresh ids, made through the library's BLL classes.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// Customer token passed to every BLL and DbHelper call here and stored on each company
        /// row.
        /// </summary>
        public const string Token = "test";

        public static string NewId(string prefix)
        {
            // Appends the first 10 hex digits of a dash-free GUID, so NewId("u") gives an
            // 11-character id such as u3f2a9c1b7d.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>Runs SQL against the test database (the platform's tables and the tests' resource table).</summary>
        public static DataTable Sql(string sql, params object[] args)
        {
            return DbHelper.Query(Token, sql, args);
        }

        public static string Company(string parent = null)
        {
            // A child company's id is its parent's id, a colon, then a fresh id, e.g.
            // c1234567890:c0987654321. Its name is the id behind a fixed prefix, the same form the
            // export test expects in its submitting-unit column.
            string id = (parent == null ? "" : parent + ":") + NewId("c");
            Sql("insert into company (company_id, company_name, customer_token) values (@p0, @p1, @p2)", id, "机构" + id, Token);
            return id;
        }

        public static string Person(string company, string email = null)
        {
            string id = NewId("u");
            // The email may stay null, and the telephone is a fixed literal.
            Sql("insert into people (username, name, email, company_id, telephone) values (@p0, @p1, @p2, @p3, '010-1')", id, "姓名" + id, email, company);
            return id;
        }

        public static Guid Type(int isEnabled = 0)
        {
            // UTypeId is drawn at random from 100000 up to but not including int.MaxValue. Types
            // start disabled unless isEnabled is given.
            var type = new M.AuditTypeInfo { TypeId = Guid.NewGuid(), UTypeId = new Random().Next(100000, int.MaxValue), TypeName = NewId("类型"), IsEnabled = isEnabled, AddEmpId = "admin", AddDate = DateTime.Now };
            AuditTypeInfo.Add(Token, type);
            return type.TypeId;
        }

        public static Guid Action(string name = null)
        {
            var action = new M.AuditActionInfo { ActionId = Guid.NewGuid(), ActionName = name ?? NewId("动作"), AddDate = DateTime.Now };
            AuditActionInfo.Add(Token, action);
            return action.ActionId;
        }

        public static Guid Flow()
        {
            var flow = new M.AuditFlowInfo { FlowId = Guid.NewGuid(), FlowName = NewId("流程"), AddDate = DateTime.Now };
            AuditFlowInfo.Add(Token, flow);
            return flow.FlowId;
        }

        public static M.AuditStepInfo Step(Guid flow, int order, Guid role, int isauto = 0, int repeat = 1)
        {
            // Each step gets a new action of its own, and the whole model is returned so callers
            // can read its ids and order.
            var step = new M.AuditStepInfo { StepId = Guid.NewGuid(), FlowId = flow, ActionId = Action(), RoleId = role, StepOrderNo = order, StepRepeatNo = repeat, isauto = isauto, AddDate = DateTime.Now };
            AuditStepInfo.Add(Token, step);
            return step;
        }

        public static Guid Role()
        {
            var role = new M.AuditRoleInfo { RoleId = Guid.NewGuid(), RoleName = NewId("角色"), AddDate = DateTime.Now };
            AuditRoleInfo.Add(Token, role);
            return role.RoleId;
        }

        public static void Member(Guid role, string emp, string company)
        {
            AuditEmpRole.Add(Token, new M.AuditEmpRole { EmpRoleId = Guid.NewGuid(), RoleId = role, EmpId = emp, RoleCompanyId = company, AddDate = DateTime.Now });
        }

        public static Guid FlowType(Guid type, Guid flow, int year, string filter = null, int order = 0)
        {
            var flowType = new M.AuditFlowType { FlowTypeId = Guid.NewGuid(), TypeId = type, FlowId = flow, YearInfo = year, Filter = filter, OrderIndex = order, AddDate = DateTime.Now };
            AuditFlowType.Add(Token, flowType);
            return flowType.FlowTypeId;
        }
    }
}
