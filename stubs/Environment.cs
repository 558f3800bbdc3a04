// Small replacement for the maker's environment and setting assemblies (TortaVia.NetTrmp.Environment,
// TortaVia.NetTrmp.Setting): the settings come from appsettings.json in the running program's base folder.
using System;
using Microsoft.Extensions.Configuration;

namespace TortaVia.NetTrmp.Environment
{
    /// <summary>
    /// 运行环境：配置、消息队列与进程内缓存
    /// </summary>
    public static class NetTrmpEnvironment
    {
        private static readonly Lazy<IConfiguration> configuration = new Lazy<IConfiguration>(() =>
            new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json", false).Build());

        /// <summary>
        /// 已加载的配置（appsettings.json）
        /// </summary>
        public static IConfiguration Configuration { get { return configuration.Value; } }

        /// <summary>
        /// 配置节
        /// </summary>
        public static TortaVia.NetTrmp.Setting.SettingRoot Setting { get; } = new TortaVia.NetTrmp.Setting.SettingRoot();

        /// <summary>
        /// 消息队列
        /// </summary>
        public static TortaVia.MessageQueue.MessageQueueFactory MessageQueue { get; } = new TortaVia.MessageQueue.MessageQueueFactory();

        /// <summary>
        /// 进程内缓存
        /// </summary>
        public static TortaVia.Cache.InProcessCache InProcessCache { get; } = new TortaVia.Cache.InProcessCache();

        /// <summary>
        /// 按客户标识取数据库连接串；未配置的标识抛出异常
        /// </summary>
        public static string GetConnectionString(string customerToken)
        {
            string connection = customerToken == null ? null : Configuration.GetConnectionString(customerToken);
            if (string.IsNullOrEmpty(connection))
                throw new ArgumentException("No connection string for customer token '" + customerToken + "'");
            return connection;
        }
    }
}

namespace TortaVia.NetTrmp.Setting
{
    /// <summary>
    /// 配置根
    /// </summary>
    public class SettingRoot
    {
        /// <summary>
        /// 连接配置
        /// </summary>
        public ConnectionSetting Connection { get; } = new ConnectionSetting();
    }

    /// <summary>
    /// 连接配置
    /// </summary>
    public class ConnectionSetting
    {
        /// <summary>
        /// 邮件链接配置（EmailUrlSetting 节）
        /// </summary>
        public TortaVia.NetTrmp.Setting.Connection.EmailUrlSetting EmailUrlSetting { get; } = new TortaVia.NetTrmp.Setting.Connection.EmailUrlSetting();
    }
}

namespace TortaVia.NetTrmp.Setting.Connection
{
    /// <summary>
    /// 邮件链接配置
    /// </summary>
    public class EmailUrlSetting
    {
        /// <summary>
        /// appsettings.json 中的 EmailUrlSetting 节
        /// </summary>
        public IConfiguration Setting { get { return TortaVia.NetTrmp.Environment.NetTrmpEnvironment.Configuration.GetSection("EmailUrlSetting"); } }
    }
}

namespace TortaVia.NetTrmp.Environment.IDAL.OldService
{
    /// <summary>
    /// 旧服务的审核结果（与 step_result 的同意、否决取值相同）
    /// </summary>
    public enum StepResultType
    {
        /// <summary>同意</summary>
        Complete = 1,
        /// <summary>否决</summary>
        Reject = 3
    }
}
