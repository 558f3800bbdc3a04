/*
 * Tests of the configuration behind audits: types, actions, flows and their steps, yearly flow
 * bindings with resource filters, roles and members, change-audit definitions and module types.
 * Each test creates fresh rows through the Data helpers or Add calls, then checks lookups by each
 * key, paging, and deletion. Deleting types, actions, flows and roles marks rows (DelSign,
 * DelEmpId or IsDeleted) and leaves them readable by id, while a deleted module type is gone from
 * GetModel. Resource is the IAuditBase model whose Kind and Size the flow filters are matched
 * against.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TortaVia.NetTrmp.Audit.BLL;
using TortaVia.NetTrmp.Common.Model;
using Xunit;
using M = TortaVia.NetTrmp.Audit.Model;
using static TortaVia.NetTrmp.Audit.Tests.Data;

namespace TortaVia.NetTrmp.Audit.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void AuditTypesAreKeptAndFoundByBothKeys()
        {
            string creator = Person(Company());
            // UTypeId is a second, integer key. A random value between 100000 and int.MaxValue
            // makes a clash with rows from earlier runs unlikely.
            var type = new M.AuditTypeInfo { TypeId = Guid.NewGuid(), UTypeId = new Random().Next(100000, int.MaxValue), TypeName = NewId("类型"), AddEmpId = creator, AddDate = DateTime.Now };
            Assert.True(AuditTypeInfo.Add(Token, type));
            type.TypeRemark = "备注";
            Assert.True(AuditTypeInfo.Update(Token, type));
            Assert.True(AuditTypeInfo.Exists(Token, type.TypeId) && AuditTypeInfo.Exists(Token, type.UTypeId));
            Assert.Equal("备注", AuditTypeInfo.GetModel(Token, type.UTypeId).TypeRemark);
            Assert.Equal(type.TypeId, AuditTypeInfo.GetTypeID(Token, type.UTypeId));
            Assert.Equal(type.TypeName, AuditTypeInfo.GetTypeName(Token, type.TypeId));
            Assert.Single(AuditTypeInfo.GetNoList(Token, "type_id='" + type.TypeId + "'").Rows);

            Guid flow = Flow();
            Step(flow, 1, Role());
            FlowType(type.TypeId, flow, 2030);
            // The list for the type name and 2030 carries the bound flow, the creator's stored
            // name, and one step.
            DataTable list = AuditTypeInfo.GetList(Token, type.TypeName, 2030, new PageInfo());
            Assert.Equal(flow, (Guid)list.Rows.Cast<DataRow>().Single()["flow_id"]);
            Assert.Equal("姓名" + creator, list.Rows[0]["CreatorName"]);
            Assert.Single(AuditTypeInfo.GetAuditStepByType(Token, type.TypeId, 2030).Rows);

            Assert.True(AuditTypeInfo.Delete(Token, type.UTypeId, "admin"));
            Guid other1 = Type(), other2 = Type();
            // Ids are joined with "|", including a trailing one.
            Assert.True(AuditTypeInfo.DeleteList(Token, other1 + "|" + other2 + "|", "admin"));
            Assert.Equal(1, AuditTypeInfo.GetModel(Token, other2).DelSign);
        }

        [Fact]
        public void SoftDeletionKeepsTheRowWithItsDeleter()
        {
            Guid type = Type();
            Assert.True(AuditTypeInfo.Delete(Token, type, "deleter"));
            M.AuditTypeInfo model = AuditTypeInfo.GetModel(Token, type);
            Assert.Equal(1, model.DelSign);
            Assert.Equal("deleter", model.DelEmpId);
            // After a soft delete, the row stays readable by id with its deleter but is left out
            // of GetList.
            Assert.Empty(AuditTypeInfo.GetList(Token, "", 2030, null).Select("type_id='" + type + "'"));
        }

        [Fact]
        public void ActionsAreKeptOrderedAndSoftDeleted()
        {
            int max = AuditActionInfo.GetMaxOrderNo(Token);
            var action = new M.AuditActionInfo { ActionId = Guid.NewGuid(), ActionName = NewId("动作"), OrderNo = max + 1, AddDate = DateTime.Now };
            Assert.True(AuditActionInfo.Add(Token, action));
            action.ActionRemark = "改";
            Assert.True(AuditActionInfo.Update(Token, action));
            Assert.Equal("改", AuditActionInfo.GetModel(Token, action.ActionId).ActionRemark);
            // Compared with >= because other tests may add actions in parallel.
            Assert.True(AuditActionInfo.GetMaxOrderNo(Token) >= max + 1);
            Assert.Equal(action.ActionName, AuditActionInfo.GetActionName(Token, action.ActionId));
            Assert.Single(AuditActionInfo.GetModelList(Token, "action_id='" + action.ActionId + "'"));

            Assert.True(AuditActionInfo.Delete(Token, action.ActionId, "admin"));
            Guid other = Action();
            Assert.True(AuditActionInfo.DeleteList(Token, other + "|", "admin"));
            Assert.Equal(1, AuditActionInfo.GetModel(Token, other).DelSign);
            Assert.Equal("admin", AuditActionInfo.GetModel(Token, action.ActionId).DelEmpId);
        }

        [Fact]
        public void FlowsAndStepsFollowTheStepOrderToTheEndOfTheFlow()
        {
            Guid flow = Flow(), role = Role();
            Assert.Equal(AuditFlowInfo.GetModel(Token, flow).FlowName, AuditFlowInfo.GetFlowName(Token, flow));
            // Steps are added out of order (30, then 10, then 20 in a batch, then 15, which is
            // deleted). Lookups follow StepOrderNo and not insertion.
            M.AuditStepInfo third = Step(flow, 30, role), first = Step(flow, 10, role);
            var batch = new List<M.AuditStepInfo> { new M.AuditStepInfo { StepId = Guid.NewGuid(), FlowId = flow, ActionId = Action("复核"), RoleId = role, StepOrderNo = 20, StepRepeatNo = 1 } };
            Assert.Equal(1, AuditStepInfo.AddBatch(Token, batch));
            M.AuditStepInfo second = batch[0];
            M.AuditStepInfo deleted = Step(flow, 15, role);
            Assert.True(AuditStepInfo.Delete(Token, deleted.StepId));

            Func<Guid, M.AuditStepInfo> next = step => AuditProj.GetProjNextStep(Token, new M.AuditProj { FlowId = flow, StepId = step });
            Assert.True(AuditStepInfo.IsFirstStep(Token, flow, first.StepId));
            Assert.False(AuditStepInfo.IsFirstStep(Token, flow, second.StepId));
            // The next step after 10 is 20, and the next after the deleted 15 is 20 as well; there
            // is no step after 30.
            Assert.Equal(second.StepId, next(first.StepId).StepId);
            Assert.Equal(second.StepId, next(deleted.StepId).StepId);
            Assert.Null(next(third.StepId));
            Assert.Equal(second.StepId, AuditStepInfo.GetModel(Token, flow, second.ActionId).StepId);
            Assert.Equal("复核", AuditStepInfo.GetStepName(Token, second.StepId));
            Assert.Equal("复核", AuditStepInfo.GetStepName(Token, second.StepId.ToString(), "1"));
            // An empty step id with result "1" gives 其他.
            Assert.Equal("其他", AuditStepInfo.GetStepName(Token, "", "1"));
            Assert.Single(AuditStepInfo.GetStepInfo(Token, Guid.NewGuid(), flow, second.StepId).Rows);
            // Action ids are joined with commas in step order. The deleted step is included unless
            // false is passed.
            Assert.Equal(string.Join(",", new[] { first, deleted, second, third }.Select(s => s.ActionId)), AuditFlowInfo.GetFlowActionIDs(Token, flow));
            Assert.Equal(string.Join(",", new[] { first, second, third }.Select(s => s.ActionId)), AuditFlowInfo.GetFlowActionIDs(Token, flow, false));

            var model = AuditFlowInfo.GetModel(Token, flow);
            model.OrderNo = AuditFlowInfo.GetMaxOrderNo(Token) + 1;
            Assert.True(AuditFlowInfo.Update(Token, model));
            Assert.Equal(model.OrderNo, AuditFlowInfo.GetMaxOrderNo(Token));
            Guid other = Flow();
            Assert.True(AuditFlowInfo.DeleteList(Token, flow + "|" + other + "|", "admin"));
            Assert.Equal("admin", AuditFlowInfo.GetModel(Token, other).DelEmpId);
            // The overload without a deleter also accepts a "|" list.
            Assert.True(AuditFlowInfo.DeleteList(Token, Flow() + "|"));
        }

        [Fact]
        public void FlowTypesChooseAFlowByYearAndFilter()
        {
            Guid type = Type(), flowA = Flow(), flowB = Flow();
            // The filter sets conditions on Resource properties. Bindings get order numbers 1 and
            // 2, and GetModel for the year returns flowA.
            Guid idA = FlowType(type, flowA, 2040, "Kind`A^Size`1", 1);
            FlowType(type, flowB, 2040, "", 2);
            Assert.Equal(flowA, AuditFlowType.GetModel(Token, type, 2040).FlowId);
            // HasType returns the binding id for the type's Guid or its UTypeId, and Guid.Empty
            // for a year without one.
            Assert.Equal(idA, AuditFlowType.HasType(Token, 2040, type));
            Assert.Equal(idA, AuditFlowType.HasType(Token, 2040, AuditTypeInfo.GetModel(Token, type).UTypeId));
            Assert.Equal(Guid.Empty, AuditFlowType.HasType(Token, 2041, type));
            Assert.Equal(2, AuditFlowType.GetModelList(Token, type, 2040).Count);

            var flowType = AuditFlowType.GetModel(Token, idA);
            flowType.Description = "说明";
            Assert.True(AuditFlowType.Update(Token, flowType));
            Assert.Equal("说明", AuditFlowType.GetModel(Token, idA).Description);
        }

        [Fact]
        public void TheFlowFilterMatchesEmptyAndMatchingFiltersOnly()
        {
            Guid type = Type(), matching = Flow(), notMatching = Flow(), empty = Flow();
            FlowType(type, notMatching, 2041, "Kind`B", 1);
            FlowType(type, matching, 2041, "Kind`A^Size`1", 2);
            FlowType(type, empty, 2041, null, 3);
            var resource = new Resource { Kind = "A", Size = 1 };
            // notMatching (Kind B) is dropped. The matching and the empty filter remain in
            // order-number order, and the first of them is the chosen flow.
            Assert.Equal(new[] { matching, empty }, AuditFlowType.GetAppropriateModelList(Token, type, 2041, resource).Select(f => f.FlowId));
            Assert.Equal(matching, AuditFlowType.GetAppropriateFlowType(Token, type, 2041, resource).FlowId);
            // A type with no binding gives null.
            Assert.Null(AuditFlowType.GetAppropriateFlowType(Token, Type(), 2041, resource));
        }

        [Fact]
        public void FlowTypesAreCopiedToTheNextYearAndGiveTheMinimumYear()
        {
            Guid type = Type(), done = Type(), flow = Flow();
            FlowType(type, flow, 1900);
            FlowType(done, flow, 1900);
            FlowType(done, Flow(), 1901);
            Assert.Equal(1901, AuditFlowType.GetMinYear(Token));
            // Bindings from 1900 are copied to 1901 for types without one, so done keeps its
            // single 1901 binding. A second copy returns false.
            Assert.True(AuditFlowType.CopyFlowType(Token, 1901, 1900, "admin"));
            Assert.Equal(flow, AuditFlowType.GetModel(Token, type, 1901).FlowId);
            Assert.Single(AuditFlowType.GetModelList(Token, done, 1901));
            Assert.False(AuditFlowType.CopyFlowType(Token, 1901, 1900, "admin"));
        }

        [Fact]
        public void RolesAndMembersAreKept()
        {
            string company = Company(), emp1 = Person(company), emp2 = Person(company);
            var role = new M.AuditRoleInfo { RoleId = Guid.NewGuid(), RoleName = NewId("角色"), AddDate = DateTime.Now };
            Assert.True(AuditRoleInfo.Add(Token, role));
            Assert.Equal(role.RoleName, AuditRoleInfo.GetRoleName(Token, role.RoleId));
            // Duplicates in the input and existing members aren't added; the result counts the new
            // rows: 2, then 0.
            Assert.Equal(2, AuditEmpRole.AddBatch(Token, role.RoleId, "admin", new[] { emp1, emp2, emp1 }));
            Assert.Equal(0, AuditEmpRole.AddBatch(Token, role.RoleId, "admin", new[] { emp1 }));
            Assert.True(AuditEmpRole.AddBatch(Token, new List<M.AuditEmpRole> { new M.AuditEmpRole { EmpRoleId = Guid.NewGuid(), RoleId = role.RoleId, EmpId = "x" + emp1, RoleCompanyId = company } }));
            Assert.Equal(company, AuditEmpRole.GetCompanyID(Token, role.RoleId, emp1));
            Assert.True(AuditEmpRole.HasEmp(Token, role.RoleId, emp2, false));
            Assert.Single(AuditRoleInfo.GetAuditRole(Token, emp1).Rows);
            DataTable roleData = AuditRoleInfo.GetAuditRoleData(Token, new[] { role.RoleName }, null);
            // The like filter counts the two members made by Person and leaves out the one
            // prefixed with "x".
            Assert.Equal(2, roleData.Select("emp_id like 'u%'").Length);
            Assert.Equal("姓名" + emp2, roleData.Select("emp_id = '" + emp2 + "'").Single()["emp_name"]);

            var page = new PageInfo { PageIndex = 1, PageSize = 1 };
            // Page 1 of size 1, ordered by emp_id ascending: TotalCount is 2 and the row is the
            // smaller id, with its company name as "机构" plus the id.
            DataTable friendly = AuditEmpRole.GetListOfFrindlyData(Token, role.RoleId, "", "姓名", company, "emp_id", "asc", page);
            Assert.Equal(2, page.TotalCount);
            Assert.Equal(new[] { emp1, emp2 }.Min(), friendly.Rows.Cast<DataRow>().Single()["emp_id"]);
            Assert.Equal("机构" + company, friendly.Rows[0]["emp_company"]);

            // The member moves to a sub-company (":" separated). DelRoleEmp then returns one
            // removed row, which HasEmp finds only with true.
            Assert.True(AuditEmpRole.UpdateEmpCompanyID(Token, role.RoleId, emp2, company + ":z"));
            Assert.Equal(1, AuditEmpRole.DelRoleEmp(Token, role.RoleId, "admin", DateTime.Now, emp2));
            Assert.False(AuditEmpRole.HasEmp(Token, role.RoleId, emp2, false));
            Assert.True(AuditEmpRole.HasEmp(Token, role.RoleId, emp2, true));

            Assert.True(AuditRoleInfo.DeleteList(Token, role.RoleId + "|"));
            Assert.True(AuditRoleInfo.GetModel(Token, role.RoleId).IsDeleted);
        }

        [Fact]
        public void CompanyScopeCoversTheCompanyAndItsSubCompaniesOnly()
        {
            Guid role = Role();
            string parent = Company(), emp = Person(parent);
            Member(role, emp, parent);
            // The scope covers the company and ids below it separated by ":"; "parentB" shares the
            // text prefix but is not covered.
            Assert.True(AuditEmpRole.CanGovernCompanyUnderRole(Token, role, emp, parent));
            Assert.True(AuditEmpRole.CanGovernCompanyUnderRole(Token, role, emp, parent + ":B:C"));
            Assert.False(AuditEmpRole.CanGovernCompanyUnderRole(Token, role, emp, parent + "B"));
        }

        [Fact]
        public void ChangeAuditDefinitionsKeepTheirRoles()
        {
            var infoAudit = new AuditInfoAudit();
            var infoRole = new AuditInfoAuditRole();
            var info = new M.AuditInfoAudit { InfoId = Guid.NewGuid(), InfoName = "变更", BllTypeFullName = "X.Bll", AddDate = DateTime.Now };
            Assert.True(infoAudit.Add(Token, info));
            Guid r1 = Role(), r2 = Role(), r3 = Role();
            foreach (Guid r in new[] { r1, r2, r3 })
                Assert.True(infoRole.Add(Token, new M.AuditInfoAuditRole { InfoId = info.InfoId, RoleId = r }));
            // With true, the definition loads its roles, three here. Each delete form removes one,
            // leaving none.
            M.AuditInfoAudit loaded = infoAudit.GetModel(Token, info.InfoId, true);
            Assert.Equal("X.Bll", loaded.BllTypeFullName);
            Assert.Equal(3, loaded.listRoles.Count);
            Assert.True(infoRole.Exists(Token, info.InfoId, r1));
            Assert.True(infoRole.Delete(Token, info.InfoId, r1));
            Assert.True(infoRole.DeleteList(Token, info.InfoId.ToString(), "'" + r2 + "'"));
            Assert.True(infoRole.DeleteList(Token, new List<Guid> { r3 }));
            Assert.Empty(infoAudit.GetModel(Token, info.InfoId, true).listRoles);
        }

        [Fact]
        public void ModuleTypesAreSearchedByEachFilterAndPaged()
        {
            Guid auditType = Type();
            string name = NewId("模块");
            // Three module types, the third with Guid.Empty as audit type, so searches by type
            // split them 2 to 1.
            var modules = Enumerable.Range(1, 3).Select(i => new M.ModuleType { ID = Guid.NewGuid(), ModuleCode = i, ModuleName = name + i, AuditTypeID = i == 3 ? Guid.Empty : auditType, RelationType = i }).ToList();
            modules.ForEach(m => Assert.True(ModuleType.Add(Token, m)));
            modules[0].ModuleName = name + "改";
            Assert.True(ModuleType.Update(Token, modules[0]));
            Assert.Equal(name + "改", ModuleType.GetModelByCache(Token, modules[0].ID).ModuleName);
            // The cached lookup throws ArgumentException for another token.
            Assert.Throws<ArgumentException>(() => ModuleType.GetModelByCache("other", modules[0].ID));
            Assert.Equal(2, ModuleType.Search<M.ModuleType>(Token, ModuleName: name, IsSearchAuditTypeID: true, AuditTypeID: auditType).Length);
            Assert.Single(ModuleType.Search<M.ModuleType>(Token, ModuleName: name, IsSearchAuditTypeID: true, AuditTypeID: null));
            Assert.Single(ModuleType.Search<M.ModuleType>(Token, ModuleName: name, ModuleCode: 2, RelationType: 2));
            var page = new PageInfo { PageIndex = 2, PageSize = 2 };
            // Page 2 with size 2 holds the third of three rows.
            Assert.Single(ModuleType.GetList(Token, ModuleName: name, pageInfo: page).Rows);
            Assert.Equal(3, page.TotalCount);
            Assert.True(ModuleType.Delete(Token, modules[1].ID));
            Assert.Null(ModuleType.GetModel(Token, modules[1].ID));
        }
    }

    [TortaVia.NetTrmp.Audit.Model.Attributes.SupportAudition]
    public class Resource : M.IAuditBase
    {
        public string Kind { get; set; }
        public int Size { get; set; }
        /// <summary>
        /// Kind and Size are what flow filters compare; WarningUrl is marked Forbidden.
        /// </summary>
        [TortaVia.NetTrmp.Audit.Model.Attributes.ResourceProperty(Forbidden = true)]
        public string WarningUrl { get; set; }
    }
}
