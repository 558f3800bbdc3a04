/*
 * Fixtures for the audit tests. ResourceBll acts as the caller's business class and keeps
 * completions in a static map that tests read back by project id. Each Approval builds its own
 * companies, people, roles, two-step flow and type, so no two instances share reviewers. Project
 * makes an unsubmitted project and, for the default table, a resource row whose audit_state the
 * library later changes. Submitted runs OnSubmit and reloads the stored model, ResourceState reads
 * the column back, and FileWith polls for the message and mail files that submissions and actions
 * leave behind.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using TortaVia.NetTrmp.Audit.BLL;
using IAuditBase = TortaVia.NetTrmp.Audit.Model.IAuditBase;
using M = TortaVia.NetTrmp.Audit.Model;
using static TortaVia.NetTrmp.Audit.Tests.Data;

namespace TortaVia.NetTrmp.Audit.Tests
{
    /// <summary>
    /// The caller's resource BLL class, handed to the library as IAuditable.
    /// </summary>
    public class ResourceBll : BLL.IAuditable
    {
        /// <summary>
        /// Static, because tests hand the library new ResourceBll instances and a type, yet still
        /// read completions afterwards; concurrent, because xUnit may run test classes in parallel.
        /// A second completion for the same project overwrites the stored type id.
        /// </summary>
        public static readonly ConcurrentDictionary<Guid, Guid> Completed = new ConcurrentDictionary<Guid, Guid>();

        public IAuditBase GetAuditModel(Guid proj_id, string projCompany)
        {
            // The URL embeds the project id, so StatusStringsAndViewsShowTheCurrentStep can check
            // that GetUrlWarning reads this model.
            return new Resource { Kind = "A", WarningUrl = "/resource/" + proj_id };
        }

        public void OnAuditCompleted(Guid proj_id, Guid type_id, string projCompany)
        {
            Completed[proj_id] = type_id;
        }
    }

    /// <summary>
    /// A configured approval: a type whose flow for Year has two steps, each audited by its own role
    /// with one member; projects are submitted from a sub-company of the members' company.
    /// </summary>
    public class Approval
    {
        public const int Year = 2050;
        public const string ResourceTable = "audit_test_resource";
        /// <summary>
        /// Lazy, so the create statement runs once per process, on the first Project call, and not
        /// in every constructor. "if not exists" lets it pass when the table is left over from an
        /// earlier run.
        /// </summary>
        private static readonly Lazy<bool> table = new Lazy<bool>(() =>
        {
            Sql("create table if not exists " + ResourceTable + " (id uuid primary key, name varchar(100), audit_state integer not null default 0)");
            return true;
        });

        public readonly string Company, SubCompany, Submitter, Reviewer1, Reviewer2;
        public readonly Guid Type, Flow, Role1, Role2;
        public readonly M.AuditStepInfo Step1, Step2;

        /// <summary>
        /// Tests pass repeat1: 2 where step 1 needs two agreements. They pass isauto2: 2 where step
        /// 2's reviewers are copied from role members on submit, and isauto2: 1 where they are
        /// chosen by hand.
        /// </summary>
        public Approval(int repeat1 = 1, int isauto2 = 0)
        {
            Company = Data.Company();
            SubCompany = Data.Company(Company);
            Submitter = Person(SubCompany);
            Reviewer1 = Person(Company, NewId("r1") + "@example.com");
            Reviewer2 = Person(Company, NewId("r2") + "@example.com");
            Type = Data.Type();
            Flow = Data.Flow();
            Role1 = Role();
            Role2 = Role();
            Member(Role1, Reviewer1, Company);
            Member(Role2, Reviewer2, Company);
            // Step order numbers are 1 and 2. The flow is bound for Year only, which is why a
            // project with YearInfo Year + 1 finds no flow.
            Step1 = Step(Flow, 1, Role1, 0, repeat1);
            Step2 = Step(Flow, 2, Role2, isauto2);
            FlowType(Type, Flow, Year);
        }

        /// <summary>A new resource row (audit column 0) and its project, not yet submitted.</summary>
        public M.AuditProj Project(string tableName = ResourceTable)
        {
            // TableName, KeyName and AuditName name the resource row and its state column, which
            // ResourceState reads after audit actions.
            var proj = new M.AuditProj
            {
                ProjId = Guid.NewGuid(), ProjName = NewId("项目"), CompanyId = SubCompany, TypeId = Type, TableName = tableName,
                KeyName = "id", AuditName = "audit_state", YearInfo = Year, AddEmpId = Submitter
            };
            // table.Value is read even for other tables, so the table always exists first. A
            // project for another table, such as tdTraMS_plan, gets no row here.
            if (table.Value && tableName == ResourceTable)
                Sql("insert into " + ResourceTable + " (id, name) values (@p0, @p1)", proj.ProjId, proj.ProjName);
            return proj;
        }

        public M.AuditProj Submitted()
        {
            M.AuditProj proj = Project();
            string message;
            // Failure throws with the library's message, so a test that needs a submitted project
            // stops at the real cause.
            if (!BLL.Audit.OnSubmit(Token, proj, new Resource { Kind = "A" }, typeof(ResourceBll), out message))
                throw new InvalidOperationException(message);
            // Returns the stored model, which carries the step, role and audit value set on
            // submit.
            return AuditProj.GetModel(Token, proj.ProjId);
        }

        public static int ResourceState(Guid id)
        {
            // Rows[0] throws IndexOutOfRangeException when the id has no row.
            return (int)Sql("select audit_state from " + ResourceTable + " where id = @p0", id).Rows[0][0];
        }

        /// <summary>Waits for a file under the test output folder that contains the text.</summary>
        public static string FileWith(string folder, string text)
        {
            string root = Path.Combine(AppContext.BaseDirectory, folder);
            // Polls up to 100 times at 100 ms, about ten seconds in all, and returns null on
            // timeout.
            for (int i = 0; i < 100; i++)
            {
                if (Directory.Exists(root))
                {
                    // Every file is read on every pass, and the first one whose text contains the
                    // value is returned. A file still being written can match on a later pass.
                    string file = Directory.GetFiles(root, "*", SearchOption.AllDirectories).FirstOrDefault(f => File.ReadAllText(f).Contains(text));
                    if (file != null) return file;
                }
                Thread.Sleep(100);
            }
            return null;
        }
    }
}
