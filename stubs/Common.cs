// Small replacement for the maker's platform assembly (TortaVia.NetTrmp.Common): people, companies and
// customers read from the tables `people` and `company` (stubs/common.sql) through the `Common` connection
// string, the page model, and e-mail sent through SmtpClient into the pickup directory of the settings.
using System;
using System.Data;
using System.IO;
using System.Net.Mail;
using Microsoft.Extensions.Configuration;
using Npgsql;
using TortaVia.NetTrmp.Environment;

namespace TortaVia.NetTrmp.Common
{
    /// <summary>
    /// 人员
    /// </summary>
    public class People
    {
        /// <summary>用户名</summary>
        public string Username { get; set; }
        /// <summary>姓名</summary>
        public string Name { get; set; }
        /// <summary>邮箱</summary>
        public string Email { get; set; }
        /// <summary>所属机构ID</summary>
        public string Company { get; set; }
        /// <summary>电话</summary>
        public string Telephone { get; set; }
    }

    /// <summary>
    /// 机构
    /// </summary>
    public class Company
    {
        /// <summary>机构ID</summary>
        public string CompanyId { get; set; }
        /// <summary>机构名称</summary>
        public string CompanyName { get; set; }
        /// <summary>客户标识</summary>
        public string CustomerToken { get; set; }
    }
}

namespace TortaVia.NetTrmp.Common.Model
{
    /// <summary>
    /// 分页信息：页码从 1 开始；查询后 TotalCount 为总行数
    /// </summary>
    public class PageInfo
    {
        /// <summary>页码</summary>
        public int PageIndex { get; set; } = 1;
        /// <summary>每页行数</summary>
        public int PageSize { get; set; } = 20;
        /// <summary>总行数</summary>
        public int TotalCount { get; set; }
    }
}

namespace TortaVia.NetTrmp.Common.BLL
{
    /// <summary>
    /// 平台数据（Common 连接）
    /// </summary>
    internal static class CommonData
    {
        /// <summary>按一个参数查询一行，没有时为 null</summary>
        internal static DataRow QueryRow(string sql, string value)
        {
            using (var connection = new NpgsqlConnection(NetTrmpEnvironment.GetConnectionString("Common")))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("id", (object)value ?? DBNull.Value);
                var table = new DataTable();
                connection.Open();
                using (var reader = command.ExecuteReader())
                    table.Load(reader);
                return table.Rows.Count == 0 ? null : table.Rows[0];
            }
        }

        /// <summary>按键缓存加载结果（null 不缓存）</summary>
        internal static T ByCache<T>(string key, Func<T> load) where T : class
        {
            T model = NetTrmpEnvironment.InProcessCache.Get(key) as T;
            if (model == null)
            {
                model = load();
                if (model != null)
                    NetTrmpEnvironment.InProcessCache.Insert(key, model);
            }
            return model;
        }
    }

    /// <summary>
    /// 人员
    /// </summary>
    public static class People
    {
        /// <summary>按用户名取人员，没有时为 null</summary>
        public static Common.People GetModel(string username)
        {
            DataRow row = CommonData.QueryRow("select username, name, email, company_id, telephone from people where username = @id", username);
            if (row == null) return null;
            return new Common.People
            {
                Username = row["username"] as string,
                Name = row["name"] as string,
                Email = row["email"] as string,
                Company = row["company_id"] as string,
                Telephone = row["telephone"] as string
            };
        }

        /// <summary>按用户名取人员（缓存）</summary>
        public static Common.People GetModelByCache(string username)
        {
            return CommonData.ByCache("People-" + username, () => GetModel(username));
        }
    }

    /// <summary>
    /// 机构
    /// </summary>
    public static class Company
    {
        /// <summary>按机构ID取机构，没有时为 null</summary>
        public static Common.Company GetModel(string companyId)
        {
            DataRow row = CommonData.QueryRow("select company_id, company_name, customer_token from company where company_id = @id", companyId);
            if (row == null) return null;
            return new Common.Company
            {
                CompanyId = row["company_id"] as string,
                CompanyName = row["company_name"] as string,
                CustomerToken = row["customer_token"] as string
            };
        }

        /// <summary>按机构ID取机构（缓存）</summary>
        public static Common.Company GetModelByCache(string companyId)
        {
            return CommonData.ByCache("Company-" + companyId, () => GetModel(companyId));
        }

        /// <summary>机构名称，没有时为空串</summary>
        public static string GetCompanyNameByID(string companyId)
        {
            Common.Company company = GetModelByCache(companyId);
            return company == null ? "" : company.CompanyName;
        }
    }

    /// <summary>
    /// 客户
    /// </summary>
    public static class Customer
    {
        /// <summary>机构所属客户的标识，没有时为 null</summary>
        public static string GetUserCustomerTokenByCompany(string companyId)
        {
            Common.Company company = Company.GetModelByCache(companyId);
            return company == null ? null : company.CustomerToken;
        }
    }
}

namespace TortaVia.NetTrmp.Common.BLL.Email
{
    /// <summary>
    /// 邮件发送：经 SmtpClient 写入配置的拾取目录（Email:PickupDirectory），每封一个 .eml 文件
    /// </summary>
    public static class SendEmail
    {
        /// <summary>发送一封 HTML 邮件；flag 为调用方保留的标志，此处不用</summary>
        public static bool SendEmailResult(string email, string subject, string body, bool flag)
        {
            IConfiguration setting = NetTrmpEnvironment.Configuration.GetSection("Email");
            string folder = Path.Combine(AppContext.BaseDirectory, setting["PickupDirectory"] ?? "mail");
            Directory.CreateDirectory(folder);
            using (var client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = folder })
            using (var message = new MailMessage(setting["From"] ?? "audit@localhost", email, subject, body) { IsBodyHtml = true })
            {
                client.Send(message);
            }
            return true;
        }
    }
}
