/*
 * End-to-end tests of the audit BLL against the database. Each test builds its own Approval,
 * submits projects, and drives them with AuditStep through Act. They then check the stored
 * project, the resource's audit_state, audit records, reviewer lists, status strings, and the
 * files left by the message-queue stub and the mail writer. The audit values these tests expect
 * are 4 while pending, 1 when passed, 3 when vetoed, 6 when refused and -2 after a cancel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TortaVia.NetTrmp.Audit.BLL;
using TortaVia.NetTrmp.Common.Model;
using Xunit;
using M = TortaVia.NetTrmp.Audit.Model;
using AuditBll = TortaVia.NetTrmp.Audit.BLL.Audit;
using static TortaVia.NetTrmp.Audit.Model.Constants;
using static TortaVia.NetTrmp.Audit.Tests.Data;

namespace TortaVia.NetTrmp.Audit.Tests
{
    public class AuditTests
    {
        /// <summary>
        /// Reloads the project by id on every call, so each action starts from the step and
        /// agreement count saved by the previous one. A fresh ResourceBll is passed each time,
        /// which is why completions are kept in its static map.
        /// </summary>
        private static bool Act(M.AuditProj proj, string emp, StepResult result, bool autoAudit = false, string note = "意见")
        {
            return AuditBll.AuditStep(Token, AuditProj.GetModel(Token, proj.ProjId), emp, note, result, new ResourceBll(), autoAudit);
        }

        [Fact]
        public void SubmitPutsTheProjectAtTheFirstStepAndTellsTheReviewers()
        {
            var a = new Approval();
            M.AuditProj proj = a.Project();
            string message;
            // The library's message is the assertion message, so a failed submit shows its reason.
            Assert.True(AuditBll.OnSubmit(Token, proj, new Resource { Kind = "A" }, typeof(ResourceBll), out message), message);
            M.AuditProj saved = AuditProj.GetModel(Token, proj.ProjId);
            Assert.Equal(a.Step1.StepId, saved.StepId);
            Assert.Equal(a.Role1, saved.RoleId);
            // 4 is the pending value; SetAuditButtonStatus is called with the same 4 for this
            // state later.
            Assert.Equal(4, saved.AuditValue);
            Assert.Equal("http://localhost/audit/preview", saved.UrlPreview);
            Assert.Equal(typeof(ResourceBll).FullName, saved.BllTypeFullName);
            // With no routing key, the stub's FilePublisher writes to the "default" folder under
            // the message type id, or under the type name when no id is set.
            Assert.NotNull(Approval.FileWith("messages/AuditProj/default", proj.ProjId.ToString()));
            string reviewer = AuditProj.GetNowPeople(Token, saved).Rows.Cast<DataRow>().Single()["emp_id"] as string;
            Assert.Equal(a.Reviewer1, reviewer);
            string mail = File.ReadAllText(Approval.FileWith("mail", Common.BLL.People.GetModel(a.Reviewer1).Email));
            // The mail file holds headers, a blank line, then a Base64 body. The substring starts
            // at that CRLFCRLF, and Convert.FromBase64String ignores the leading whitespace.
            string body = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(mail.Substring(mail.IndexOf("\r\n\r\n"))));
            Assert.Contains("<a href=\"http://localhost/audit/preview\"", body);
            // The body links to the preview URL but must not contain the reviewer's user name.
            Assert.DoesNotContain(a.Reviewer1, body);

            // Resubmitting the same ProjId succeeds and updates the stored project name instead of
            // failing on the existing project.
            proj.ProjName = "改名";
            Assert.True(AuditBll.OnSubmit(Token, proj, new Resource { Kind = "A" }, typeof(ResourceBll), out message), message);
            Assert.Equal("改名", AuditProj.GetProjName(Token, proj.ProjId));
        }

        [Fact]
        public void SubmitRejectsMissingFieldsAndPassesADisabledTypeAtOnce()
        {
            var a = new Approval();
            M.AuditProj proj = a.Project();
            // An empty AuditName fails with the parameter error text.
            proj.AuditName = "";
            string message;
            Assert.False(AuditBll.OnSubmit(Token, proj, null, typeof(ResourceBll), out message));
            Assert.StartsWith("数据提交失败,审核对象实体类参数传递错误", message);
            // A BLL type that doesn't implement IAuditable is refused.
            Assert.False(AuditBll.OnSubmit(Token, a.Project(), null, typeof(string), out message));
            Assert.Contains("没有实现接口", message);
            M.AuditProj noFlow = a.Project();
            // No flow is bound for Year + 1, so submitting fails with the flow configuration
            // message.
            noFlow.YearInfo = Approval.Year + 1;
            Assert.False(AuditBll.OnSubmit(Token, noFlow, null, typeof(ResourceBll), out message));
            Assert.Contains("配置类型流程", message);

            M.AuditProj disabled = a.Project();
            // A type made with isEnabled: 1 passes at once: audit_state becomes 1 and no audit
            // project is stored.
            disabled.TypeId = Type(isEnabled: 1);
            Assert.True(AuditBll.OnSubmit(Token, disabled, null, typeof(ResourceBll), out message));
            Assert.Equal(1, Approval.ResourceState(disabled.ProjId));
            Assert.False(AuditProj.Exists(Token, disabled.ProjId));
        }

        [Fact]
        public void SubmitCopiesTheReviewersOfRoleMemberStepsAndFailsWithoutThem()
        {
            var a = new Approval(isauto2: 2);
            M.AuditProj proj = a.Submitted();
            // With isauto2: 2, submitting copies role 2's member into the selected-reviewer rows
            // for step 2.
            Assert.True(EmpSelectrole.HasEmp(Token, proj.ProjId, a.Step2.StepId, a.Reviewer2, false));

            var empty = new Approval(isauto2: 2);
            // Removing the only member of step 2's role leaves nobody to copy, so the submit
            // fails.
            AuditEmpRole.DelRoleEmp(Token, empty.Role2, "admin", DateTime.Now, empty.Reviewer2);
            string message;
            Assert.False(AuditBll.OnSubmit(Token, empty.Project(), null, typeof(ResourceBll), out message));
        }

        [Fact]
        public void PassingMovesThroughTheStepsWithTheirAgreementsToTheEnd()
        {
            var a = new Approval(repeat1: 2);
            // Role 2 gets a second member besides Reviewer2, yet one pass by Reviewer2 still
            // completes step 2.
            Member(a.Role2, "a" + NewId("nobody"), a.Company);
            M.AuditProj proj = a.Submitted();
            // The first of the two agreements keeps the project at step 1 with StepAgreeNo 1. The
            // second moves it to step 2, mails Reviewer2, and doesn't complete the audit yet.
            Assert.True(Act(proj, a.Reviewer1, StepResult.Pass));
            Assert.Equal(a.Step1.StepId, AuditProj.GetModel(Token, proj.ProjId).StepId);
            Assert.Equal(1, AuditProj.GetModel(Token, proj.ProjId).StepAgreeNo);
            Assert.True(Act(proj, a.Reviewer1, StepResult.Pass));
            Assert.Equal(a.Step2.StepId, AuditProj.GetModel(Token, proj.ProjId).StepId);
            Assert.False(ResourceBll.Completed.ContainsKey(proj.ProjId));
            Assert.NotNull(Approval.FileWith("mail", Common.BLL.People.GetModel(a.Reviewer2).Email));

            Assert.True(Act(proj, a.Reviewer2, StepResult.Pass));
            // After the last step, StepId is Guid.Empty, audit_state is 1, and OnAuditCompleted
            // has received the type id.
            Assert.Equal(Guid.Empty, AuditProj.GetModel(Token, proj.ProjId).StepId);
            Assert.Equal(1, Approval.ResourceState(proj.ProjId));
            Assert.Equal(a.Type, ResourceBll.Completed[proj.ProjId]);
            // Three records: two passes at step 1 and one at step 2. The previous-reviewer list
            // still holds each person once, compared in sorted order.
            Assert.Equal(3, AuditProc.GetAuditResult(Token, proj.ProjId).Count);
            Assert.Equal(new[] { a.Reviewer1, a.Reviewer2 }.OrderBy(x => x), AuditProj.GetPrevAuditPeopleList(Token, proj.ProjId).OrderBy(x => x));
            Dictionary<string, string> emps;
            bool auto;
            Assert.Equal("审核通过", AuditProj.GetAuditStatusString(Token, proj.ProjId, out emps, out auto));
        }

        [Fact]
        public void VetoAndRefuseCloseTheProjectWithTheirResult()
        {
            var a = new Approval();
            // Two projects from the same Approval, so both wait on Reviewer1.
            M.AuditProj vetoed = a.Submitted(), refused = a.Submitted();
            Assert.True(Act(vetoed, a.Reviewer1, StepResult.Veto));
            Assert.True(Act(refused, a.Reviewer1, StepResult.Refuse));
            // Veto writes 3 and refuse writes 6 to audit_state. A refused project is also marked
            // with DelSign 1.
            Assert.Equal(3, Approval.ResourceState(vetoed.ProjId));
            Assert.Equal(6, Approval.ResourceState(refused.ProjId));
            Assert.Equal(1, AuditProj.GetModel(Token, refused.ProjId).DelSign);
            Dictionary<string, string> emps;
            bool auto;
            Assert.Equal("否决", AuditProj.GetAuditStatusString(Token, vetoed.ProjId, out emps, out auto));
            Assert.Equal("驳回", AuditProj.GetAuditStatusString(Token, refused.ProjId, out emps, out auto));
            Assert.Equal((int)StepResult.Veto, AuditProc.GetAuditResult(Token, vetoed.ProjId).Single().StepResult);
            // Neither closed project stays in Reviewer1's to-audit count.
            Assert.Equal(0, AuditBll.GetCountToAudit(Token, a.Reviewer1));
        }

        [Fact]
        public void AnActionNeedsANoteAndAnEmployee()
        {
            var a = new Approval();
            M.AuditProj proj = a.Submitted();
            // An empty note and an empty employee both fail, and neither leaves an audit record.
            Assert.False(Act(proj, a.Reviewer1, StepResult.Pass, note: ""));
            Assert.False(Act(proj, "", StepResult.Pass));
            Assert.Empty(AuditProc.GetAuditResult(Token, proj.ProjId));
        }

        [Fact]
        public void AutoAuditPassesOnThroughTheStepsTheSameEmployeeMayAudit()
        {
            // Both reviewers belong to both roles. Reviewer2 gives the first of step 1's two
            // agreements. Reviewer1's pass with autoAudit then gives the second and also passes
            // step 2, which Reviewer1 may audit too, so audit_state reaches 1 in one call.
            var a = new Approval(repeat1: 2);
            Member(a.Role2, a.Reviewer1, a.Company);
            Member(a.Role1, a.Reviewer2, a.Company);
            M.AuditProj proj = a.Submitted();
            Assert.True(Act(proj, a.Reviewer2, StepResult.Pass));
            Assert.True(Act(proj, a.Reviewer1, StepResult.Pass, autoAudit: true));
            Assert.Equal(1, Approval.ResourceState(proj.ProjId));

            var b = new Approval();
            // The submitter joins role 1 under the sub-company. AutoAuditNextStep then passes step
            // 1 in the submitter's name, leaving the project at step 2 with one record by the
            // submitter.
            Member(b.Role1, b.Submitter, b.SubCompany);
            M.AuditProj next = b.Submitted();
            AuditBll.AutoAuditNextStep(Token, next.ProjId, b.Submitter, new ResourceBll());
            Assert.Equal(b.Step2.StepId, AuditProj.GetModel(Token, next.ProjId).StepId);
            Assert.Equal(b.Submitter, AuditProc.GetAuditResult(Token, next.ProjId).Single().StepEmpId);
        }

        [Fact]
        public void OnlyTheCurrentReviewersMayAudit()
        {
            var a = new Approval();
            M.AuditProj proj = a.Submitted();
            string message;
            // Only Reviewer1, the current reviewer, may audit. Reviewer2 gets the not-yours
            // message, and an unknown project gets the not-submitted text, which begins with an
            // apostrophe.
            Assert.True(AuditBll.CanAuditProj(Token, a.Reviewer1, proj.ProjId, out message));
            Assert.False(AuditBll.CanAuditProj(Token, a.Reviewer2, proj.ProjId, out message));
            Assert.Equal("当前项目不属于您审核，或者您已审核过！", message);
            Assert.False(AuditBll.CanAuditProj(Token, a.Reviewer1, Guid.NewGuid(), out message));
            Assert.Equal("'该项目暂没有提交审核！", message);

            Assert.Equal(1, AuditBll.GetCountToAudit(Token, a.Reviewer1));
            Assert.Equal(proj.ProjId, (Guid)AuditBll.GetToAuditList(Token, a.Reviewer1).Rows[0]["proj_id"]);
            Assert.Equal(0, AuditBll.GetCountToAudit(Token, a.Reviewer2));
            DataRow person = AuditProj.GetNowPeople(Token, proj).Rows[0];
            // Four columns for the reviewer: the id, the stored name ("姓名" plus the id), the
            // company, and the fixed value "010-1".
            Assert.Equal(new object[] { a.Reviewer1, "姓名" + a.Reviewer1, a.Company, "010-1" }, person.ItemArray);
            Assert.Equal(new[] { a.Reviewer1 }, AuditProj.GetNextAuditPeopleList(Token, proj.ProjId));
        }

        [Fact]
        public void CancellingASubmissionClosesItWithACancelRecord()
        {
            var a = new Approval();
            M.AuditProj proj = a.Submitted();
            // Cancelling an unknown project fails. Cancelling a real one marks it DelSign 1 with
            // AuditValue -2, after which it can't be cancelled again.
            Assert.True(AuditBll.CanCancelSubmit(Token, proj.ProjId, true));
            Assert.False(AuditBll.OnSubmitCancel(Token, Guid.NewGuid(), a.Submitter));
            Assert.True(AuditBll.OnSubmitCancel(Token, proj.ProjId, a.Submitter));
            M.AuditProj cancelled = AuditProj.GetModel(Token, proj.ProjId);
            Assert.Equal(1, cancelled.DelSign);
            Assert.Equal(-2, cancelled.AuditValue);
            Assert.False(AuditBll.CanCancelSubmit(Token, proj.ProjId, false));
            // The cancel writes a record whose step name resolves to 撤销操作, with the note 撤销提交.
            DataRow record = AuditProc.GetList(Token, "proj_id='" + proj.ProjId + "'").Rows[0];
            Assert.Equal("撤销操作", AuditStepInfo.GetStepName(Token, record["step_id"].ToString(), record["step_result"].ToString()));
            Assert.Equal("撤销提交", record["step_note"]);
        }

        [Fact]
        public void StatusStringsAndViewsShowTheCurrentStep()
        {
            var a = new Approval();
            M.AuditProj proj = a.Submitted();
            // The name starts with "<b>" to check encoding. The plain status string keeps it raw,
            // while the HTML variants show it as &lt;b&gt;.
            Sql("update people set name = @p0 where username = @p1", "<b>" + a.Reviewer1, a.Reviewer1);
            Dictionary<string, string> emps;
            bool auto;
            Assert.Equal("待<b>" + a.Reviewer1 + "审核", AuditProj.GetAuditStatusString(Token, proj.ProjId, out emps, out auto));
            // This overload takes the status and project id as strings; status 0 gives 未提交.
            Assert.Contains("title='查看人员详细' class='link emp_info'>&lt;b&gt;" + a.Reviewer1 + "</a>审核", AuditProj.SetAuditButtonStatus(Token, "4", proj.ProjId.ToString()));
            Assert.Equal("待<a href='javascript:void(0)' title='查看人员详细' class='link emp_info'>&lt;b&gt;" + a.Reviewer1 + "</a>审核", AuditProj.SetAuditStatusStringWithoutHref(Token, 4, proj.ProjId));
            Assert.Equal("未提交", AuditProj.SetAuditButtonStatus(Token, 0, proj.ProjId));
            // The link URL is encoded too: the apostrophe in "/x'" appears as &#39;, and projid is
            // appended to it.
            Assert.StartsWith("待<a href='/x&#39;?projid=" + proj.ProjId, AuditProj.FormatAuditors(Token, proj.ProjId, emps, "/x'"));
            Assert.EndsWith("emp_info'>&lt;b&gt;" + a.Reviewer1 + "</a>审核", AuditProj.FormatAuditors(Token, proj.ProjId, emps, "/x"));

            // While the project is at step 1, the next step is step 2 with role 2's name and its
            // one member. An unknown project gives no role name.
            Assert.Equal(a.Step2.StepId, AuditProj.GetProjNextStep(Token, proj.ProjId).StepId);
            Assert.Equal(AuditRoleInfo.GetRoleName(Token, a.Role2), AuditProj.GetProjNextStepRoleName(Token, proj.ProjId));
            Dictionary<string, string> next;
            AuditProj.GetProjNextStepRoleName(Token, proj.ProjId, out next);
            Assert.Equal(new[] { a.Reviewer2 }, next.Keys);
            Assert.Null(AuditProj.GetProjNextStepRoleName(Token, Guid.NewGuid(), out next));
            string roleName;
            Assert.Equal(new[] { a.Reviewer2 }, AuditProj.GetStepRoleEmp(Token, a.Step2, proj, out roleName));
            DataTable view = AuditProj.GetAuditViewOfProj(Token, proj.ProjId);
            // is_current marks step 1 only, and both steps are listed.
            Assert.Equal(new[] { true, false }, view.Rows.Cast<DataRow>().Select(r => (bool)r["is_current"]));
            Assert.Equal(2, AuditStepInfo.GetStepByAction(Token, proj.ProjId).Rows.Count);
            string error;
            // Both steps of this Approval use isauto 0, and 0 is returned.
            Assert.Equal(0, AuditStepInfo.CheakIsAutoByProjID(Token, proj.ProjId, out error));
            Assert.Equal("/resource/" + proj.ProjId, AuditProj.GetUrlWarning(Token, proj));
        }

        [Fact]
        public void SelectedReviewersAuditAManualStep()
        {
            var a = new Approval(isauto2: 1);
            M.AuditProj proj = a.Submitted();
            string chosen = Person(a.Company);
            // For a manual step (isauto2: 1), the selected reviewer is inserted by hand for step 2
            // under the members' company.
            var row = new M.EmpSelectrole { EmpSelectroleId = Guid.NewGuid(), ProjId = proj.ProjId, StepId = a.Step2.StepId, EmpId = chosen, RoleCompanyId = a.Company };
            Assert.True(EmpSelectrole.InsertList(Token, new List<M.EmpSelectrole> { row }, proj.ProjId));
            Assert.True(EmpSelectrole.HasEmp(Token, proj.ProjId, a.Step2.StepId, chosen, false));
            Assert.Equal(chosen, EmpSelectrole.GetModelByCache(Token, row.EmpSelectroleId).EmpId);

            // After step 1 passes, only the chosen person has the project to audit, and that
            // person's pass completes it.
            Assert.True(Act(proj, a.Reviewer1, StepResult.Pass));
            Assert.Equal(1, AuditBll.GetCountToAudit(Token, chosen));
            Assert.Equal(new[] { chosen }, AuditProj.GetNextAuditPeopleList(Token, proj.ProjId));
            Assert.True(Act(proj, chosen, StepResult.Pass));
            Assert.Equal(1, Approval.ResourceState(proj.ProjId));

            // A soft delete hides the row from HasEmp(..., false). Recover restores it by a where
            // clause, and after DeleteByStep, HasEmp with true still finds it, just as it finds
            // deleted role members.
            Assert.True(EmpSelectrole.DeleteDelSgin(Token, row.EmpSelectroleId));
            Assert.False(EmpSelectrole.HasEmp(Token, proj.ProjId, a.Step2.StepId, chosen, false));
            Assert.True(EmpSelectrole.Recover(Token, "proj_id='" + proj.ProjId + "'"));
            Assert.True(EmpSelectrole.DeleteByStep(Token, a.Step2.StepId, proj.ProjId));
            Assert.True(EmpSelectrole.HasEmp(Token, proj.ProjId, a.Step2.StepId, chosen, true));
        }

        [Fact]
        public void AnOpenConsultationBlocksAuditingAndConsultResultsGoBackToPending()
        {
            var a = new Approval(repeat1: 2);
            M.AuditProj proj = a.Submitted();
            // A consultation with no ConsultNote is open. Exists finds it for the consultee, and
            // CanAuditProj refuses Reviewer1 with the wait message.
            var consult = new M.AuditConsult { ConsultId = Guid.NewGuid(), ProjId = proj.ProjId, FlowId = proj.FlowId, StepId = proj.StepId, RoleId = proj.RoleId, ConsultEmpId = a.Reviewer2, EmpId = a.Reviewer1, AddDate = DateTime.Now };
            Assert.True(AuditConsult.Add(Token, consult));
            Assert.Equal(consult.ConsultId, AuditConsult.Exists(Token, proj.ProjId, proj.FlowId, proj.RoleId, proj.StepId, 0, a.Reviewer2));
            string message;
            Assert.False(AuditBll.CanAuditProj(Token, a.Reviewer1, proj.ProjId, out message));
            Assert.Equal("已发出会签，请等待会签人给出审核意见！", message);
            Assert.Equal(proj.ProjId, (Guid)AuditProj.GetProjsToConsult(Token, a.Reviewer2).Rows[0]["proj_id"]);
            // DateTime.MinValue for both dates still returns the row, so it leaves the dates
            // unfiltered.
            Assert.Single(AuditConsult.GetConsultJoinList(Token, a.Reviewer2, a.Type.ToString(), DateTime.MinValue, DateTime.MinValue, proj.ProjName, null).Rows);
            var page = new PageInfo();
            // The paged query fills TotalCount in the PageInfo it is given.
            Assert.Equal(proj.ProjName, AuditConsult.GetConsultJoinProjList(Token, "proj_id='" + proj.ProjId + "'", "add_date", "desc", page).Rows[0]["proj_name"]);
            Assert.Equal(1, page.TotalCount);

            // Once the note is set, Reviewer1 may audit again.
            consult.ConsultNote = "同意";
            Assert.True(AuditConsult.Update(Token, consult));
            Assert.True(AuditBll.CanAuditProj(Token, a.Reviewer1, proj.ProjId, out message));
            M.AuditProj consulting = AuditProj.GetModel(Token, proj.ProjId);
            // The stored AuditValue is set to the Consult result by hand. With repeat1: 2, the
            // next pass then leaves audit_state at 4, the pending value.
            consulting.AuditValue = (int)StepResult.Consult;
            AuditProj.Update(Token, consulting);
            Assert.True(Act(proj, a.Reviewer1, StepResult.Pass));
            Assert.Equal(4, Approval.ResourceState(proj.ProjId));

            Assert.True(AuditConsult.DeleteByProjID(Token, proj.ProjId));
            // Exists gives Guid.Empty once the project's consultations are deleted.
            Assert.Equal(Guid.Empty, AuditConsult.Exists(Token, proj.ProjId, proj.FlowId, proj.RoleId, proj.StepId, 0, a.Reviewer2));
        }

        [Fact]
        public void HistoryListsAnEmployeesRecordsWithTheirProjects()
        {
            var a = new Approval();
            M.AuditProj passed = a.Submitted(), vetoed = a.Submitted();
            Act(passed, a.Reviewer1, StepResult.Pass);
            Act(vetoed, a.Reviewer1, StepResult.Veto);
            // One row per page, yet TotalCount counts both records. The first row belongs to the
            // project acted on second, the vetoed one.
            var page = new PageInfo { PageSize = 1 };
            DataTable all = AuditProc.GetAuditHistory(Token, a.Reviewer1, "", page);
            Assert.Equal(2, page.TotalCount);
            Assert.Equal(vetoed.ProjName, all.Rows[0]["proj_name"]);
            // A raw where fragment on step_result picks one of the two records.
            Assert.Single(AuditProc.GetAuditHistory(Token, a.Reviewer1, "step_result=1", null).Rows);
            Assert.Single(AuditProc.GetAuditHistory(Token, StepResult.Veto, a.Reviewer1, Approval.Year, null).Rows);
            // The type filter is a comma-separated id list that may hold unknown ids. "项目" matches
            // both names, which NewId built from that prefix.
            Assert.Equal(2, AuditProc.GetAuditHistory(Token, a.Reviewer1, DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), a.Type + "," + Guid.NewGuid(), "项目", 0, null).Rows.Count);
            Assert.Single(AuditProc.GetAuditHistory(Token, a.Reviewer1, DateTime.MinValue, DateTime.MinValue, "", passed.ProjName, 1, null).Rows);
            // A start one hour ahead leaves nothing, even with a MinValue end.
            Assert.Empty(AuditProc.GetAuditHistory(Token, a.Reviewer1, DateTime.Now.AddHours(1), DateTime.MinValue, "", "", 0, null).Rows);
            Assert.Equal(Approval.Year, AuditProc.GetMinYear(Token, a.Reviewer1));

            // Resubmitting under the vetoed project's id keeps the history's add_date equal to the
            // first submission's.
            M.AuditProj resubmitted = a.Project();
            resubmitted.ProjId = vetoed.ProjId;
            Assert.True(AuditBll.OnSubmit(Token, resubmitted, new Resource { Kind = "A" }, typeof(ResourceBll), out _));
            Assert.Equal(vetoed.AddDate, AuditProc.GetAuditHistory(Token, a.Reviewer1, "", null).Rows[0]["add_date"]);

            M.AuditProc record = AuditProc.GetAuditResult(Token, passed.ProjId).Single();
            record.StepNote = "改";
            Assert.True(AuditProc.Update(Token, record));
            Assert.Equal("改", AuditProc.GetModel(Token, record.ProcId).StepNote);
            Assert.True(AuditProc.Delete(Token, record.ProcId));
            Assert.False(AuditProc.Exists(Token, record.ProcId));
        }

        [Fact]
        public void TrainingPlanResultsGoOutAsMessages()
        {
            var a = new Approval();
            // No resource row is made for tdTraMS_plan. With a type that passes at once, the
            // result is published under the routing key trainplan.1, and the JSON carries
            // CstomerToken "test".
            M.AuditProj proj = a.Project("tdTraMS_plan");
            proj.TypeId = Type(isEnabled: 1);
            string message;
            Assert.True(AuditBll.OnSubmit(Token, proj, null, typeof(ResourceBll), out message));
            string file = Approval.FileWith(Path.Combine("messages", "AuditMessage", "trainplan.1"), proj.ProjId.ToString());
            Assert.Contains("\"CstomerToken\":\"test\"", File.ReadAllText(file));
        }

        [Fact]
        public void FlowInfoOfAuditTypesShowsEachTypesFlowForTheYear()
        {
            var a = new Approval();
            string typeName = AuditTypeInfo.GetTypeName(Token, a.Type);
            // MinValue gives the flow name. A date of yesterday still gives a row for the type,
            // but with DBNull in flow_name.
            DataRow row = AuditBll.GetFlowInfoOfAuditType(Token, Approval.Year, typeName, DateTime.MinValue, null).Rows[0];
            Assert.Equal(AuditFlowInfo.GetFlowName(Token, a.Flow), row["flow_name"]);
            Assert.Equal(DBNull.Value, AuditBll.GetFlowInfoOfAuditType(Token, Approval.Year, typeName, DateTime.Now.AddDays(-1), null).Rows[0]["flow_name"]);
        }
    }
}
