using System;

namespace TortaVia.NetTrmp.Audit.Model.Attributes
{
    /// <summary>
    /// 标记可以参与审核流程筛选的资源类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SupportAuditionAttribute : System.Attribute
    {
    }

    /// <summary>
    /// 资源类的字段或属性在审核筛选中的说明
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ResourcePropertyAttribute : System.Attribute
    {
        /// <summary>不参与筛选</summary>
        public bool Forbidden { get; set; }
        /// <summary>是机构字段</summary>
        public bool IsCompany { get; set; }
        /// <summary>说明</summary>
        public string Description { get; set; }
        /// <summary>取值范围</summary>
        public string[] ValueRange { get; set; }
    }
}
