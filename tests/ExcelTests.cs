/*
 * Exercises the Excel import of role members and the export of a reviewer's history against the
 * test database. Sheet writes rows under the import's three header columns to a temporary xlsx
 * file, and Import configures an AuditRoleImport for one role. Each test then checks the import
 * status and errors, or reads back the exported workbook with ClosedXML.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using TortaVia.NetTrmp.Audit.BLL;
using TortaVia.NetTrmp.Audit.BLL.Export;
using TortaVia.NetTrmp.Audit.BLL.Import;
using TortaVia.Utility.Process;
using Xunit;
using static TortaVia.NetTrmp.Audit.Model.Constants;
using static TortaVia.NetTrmp.Audit.Tests.Data;

namespace TortaVia.NetTrmp.Audit.Tests
{
    public class ExcelTests
    {
        private static string Sheet(params string[][] rows)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (var book = new XLWorkbook())
            {
                var sheet = book.Worksheets.Add("角色成员");
                // The header goes to row 1 and the given rows follow it, each array filling one
                // row from column A.
                sheet.Cell(1, 1).InsertData(new[] { new[] { "ERP编号", "姓名", "机构名称" } }.Concat(rows));
                book.SaveAs(file);
            }
            return file;
        }

        private static AuditRoleImport Import(Guid role, bool right = true)
        {
            // With both flags on, existing members get their company updated and members missing
            // from the sheet are removed, as the first test checks.
            return new AuditRoleImport { customerToken = Token, RoleID = role, Operation = "admin", HasRoleImportRight = right, TheWayOfUpdateExistedData = true, m_delExtraData = true };
        }

        private static string[] Row(string emp, string company)
        {
            return new[] { emp, "姓名" + emp, company };
        }

        [Fact]
        public void ImportAddsUpdatesAndRemovesRoleMembersAndRestoresTheRole()
        {
            Guid role = Role();
            string company = Company(), other = Company();
            string kept = Person(company), added = Person(company), extra = Person(company);
            Member(role, kept, company);
            Member(role, extra, company);
            // Deleting the role before the import lets the test check that a successful import
            // marks it as not deleted again.
            AuditRoleInfo.DeleteList(Token, role + "|");

            AuditRoleImport import = Import(role);
            // The added row's cells are padded with spaces, yet its member still gets the plain
            // company id, so the cells are read trimmed.
            Assert.True(import.Start(Sheet(Row(kept, other), Row(added, company).Select(cell => " " + cell + " ").ToArray())));
            Assert.Equal(WorkStatus.Finished, import.Status);
            Assert.False(AuditRoleInfo.GetModel(Token, role).IsDeleted);
            Assert.Equal(other, AuditEmpRole.GetCompanyID(Token, role, kept));
            Assert.Equal(company, AuditEmpRole.GetCompanyID(Token, role, added));
            Assert.False(AuditEmpRole.HasEmp(Token, role, extra, false));

            AuditRoleImport again = Import(role);
            // With both flags off, the import still adds a member who is missing from the role.
            again.TheWayOfUpdateExistedData = again.m_delExtraData = false;
            Assert.True(again.Start(Sheet(Row(extra, company))));
            Assert.True(AuditEmpRole.HasEmp(Token, role, extra, false));
        }

        [Fact]
        public void ImportReportsEachBadRowOrAMissingRightAndSavesNothing()
        {
            Guid role = Role();
            string company = Company(), emp = Person(company), twice = Person(company);
            AuditRoleImport import = Import(role);
            Assert.False(import.Start(Sheet(Row(twice, company), Row(twice, company), Row("nobody" + emp, company),
                new[] { emp, "别人", company }, Row(Person(company), "no-such-company"))));
            // Errors are keyed by zero-based data row. Rows 0 and 1 repeat one employee, row 2
            // names no person, row 3 gives a name that doesn't match, and row 4 a company id that
            // doesn't exist.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, import.Errors.Select(e => e.IntValue));
            Assert.Contains("不匹配", import.Errors[3].ShowMessage);
            Assert.Equal(new[] { "机构ID无效！" }, import.Errors.Where(e => e.IntValue == 4).Select(e => e.ShowMessage));

            AuditRoleImport noRight = Import(role, right: false);
            Assert.False(noRight.Start(Sheet(Row(emp, company))));
            Assert.Equal("您没有导入的权限", noRight.Errors.Single().ShowMessage);
            // Neither the failed run nor the one without the right saved any member for the role.
            Assert.Empty(AuditEmpRole.GetModelList(Token, "role_id='" + role + "'"));
        }

        [Fact]
        public void ExportWritesAUsersHistoryToASheet()
        {
            var a = new Approval();
            Model.AuditProj passed = a.Submitted(), vetoed = a.Submitted();
            BLL.Audit.AuditStep(Token, passed, a.Reviewer1, "好", StepResult.Pass, new ResourceBll());
            BLL.Audit.AuditStep(Token, vetoed, a.Reviewer1, "不行", StepResult.Veto, new ResourceBll());

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            Assert.True(new ExportApproved { CustomerToken = Token, Username = a.Reviewer1, AuditType = a.Type.ToString() }.Start(file));
            using (var book = new XLWorkbook(file))
            {
                var rows = book.Worksheet(1).RangeUsed().Rows().Select(r => r.Cells().Select(c => c.GetString()).ToArray()).ToArray();
                Assert.Equal(new[] { "序号", "项目名称", "类型", "提交单位", "提交时间", "审核结果", "意见内容", "审核时间" }, rows[0]);
                // The vetoed project, reviewed second, is on the first data row. The submit-time
                // column (index 4) and the audit time are not compared.
                Assert.Equal(new[] { "1", vetoed.ProjName, AuditTypeInfo.GetTypeName(Token, a.Type), "机构" + a.SubCompany }, rows[1].Take(4));
                Assert.Equal(new[] { "否决", "不行" }, rows[1].Skip(5).Take(2));
                Assert.Equal(new[] { "2", passed.ProjName }, rows[2].Take(2));
                Assert.Equal("同意", rows[2][5]);
                Assert.Equal(3, rows.Length);
            }
        }
    }
}
