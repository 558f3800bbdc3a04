/*
 * Checks how ResourceAnalyzer.FormatResource serialises an IAuditBase object marked with
 * SupportAudition, compared with an unmarked one.
 */
using TortaVia.NetTrmp.Audit.BLL;
using TortaVia.NetTrmp.Audit.Model;
using TortaVia.NetTrmp.Audit.Model.Attributes;
using Xunit;

namespace TortaVia.NetTrmp.Audit.Tests
{
    [SupportAudition]
    public class MarkedResource : IAuditBase
    {
        public string Name { get; set; }
        [ResourceProperty(IsCompany = true, Description = "机构")]
        public string Company;
        [ResourceProperty(Forbidden = true)]
        public string WarningUrl { get; set; }
    }

    public class UnmarkedResource : IAuditBase
    {
        public string Name { get; set; }
        public string WarningUrl { get; set; }
    }

    public class ResourceAnalyzerTests
    {
        [Fact]
        public void FormatResourceWritesTheMarkedMembersAndLeavesForbiddenOnesOut()
        {
            var resource = new MarkedResource { Name = "A", Company = "C1", WarningUrl = "http://x" };
            // The output joins name`value pairs with ^. Name is written though it has no
            // attribute, the Company field counts like a property, and the forbidden WarningUrl is
            // dropped.
            Assert.Equal("Name`A^Company`C1", ResourceAnalyzer.FormatResource(resource));
            Assert.Equal("", ResourceAnalyzer.FormatResource(new UnmarkedResource { Name = "A" }));
        }
    }
}
