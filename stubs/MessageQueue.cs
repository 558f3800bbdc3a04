// Small replacement for the maker's message-queue assembly (TortaVia.MessageQueue): every published
// message is written as one JSON file under <MessageQueue:Folder>/<MessageTypeId>/<routing key or "default">/.
using System;
using System.IO;
using System.Text.Json;
using TortaVia.NetTrmp.Environment;

namespace TortaVia.MessageQueue
{
    /// <summary>
    /// 交换机类型
    /// </summary>
    public enum ExchangeTypeEnum
    {
        /// <summary>直连</summary>
        Direct,
        /// <summary>主题</summary>
        Topic
    }

    /// <summary>
    /// 发布设置
    /// </summary>
    public class PublishSetting<T>
    {
        /// <summary>消息类型标识</summary>
        public string MessageTypeId { get; set; }
        /// <summary>交换机类型</summary>
        public ExchangeTypeEnum ExchangeType { get; set; }
    }

    /// <summary>
    /// 消息发布者
    /// </summary>
    public interface IPublisher<T>
    {
        /// <summary>发布一条消息，返回写入的文件</summary>
        string MessagePublish(T message, string routingKey = null);
    }

    /// <summary>
    /// 消息发布者的创建
    /// </summary>
    public class MessageQueueFactory
    {
        /// <summary>创建发布者</summary>
        public IPublisher<T> CreatPublisher<T>(PublishSetting<T> setting)
        {
            return new FilePublisher<T>(setting);
        }
    }

    /// <summary>
    /// 把消息写成 JSON 文件的发布者
    /// </summary>
    internal class FilePublisher<T> : IPublisher<T>
    {
        private readonly PublishSetting<T> setting;

        public FilePublisher(PublishSetting<T> setting)
        {
            this.setting = setting;
        }

        public string MessagePublish(T message, string routingKey = null)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, NetTrmpEnvironment.Configuration["MessageQueue:Folder"] ?? "messages",
                setting.MessageTypeId ?? typeof(T).Name, string.IsNullOrEmpty(routingKey) ? "default" : routingKey);
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, JsonSerializer.Serialize(message));
            return file;
        }
    }
}
