/*
 * Turns an auditable model into a flat string using reflection. GetValidMembers lists a type's
 * public fields and properties, but only if the type carries SupportAuditionAttribute, and it
 * skips members whose ResourcePropertyAttribute sets Forbidden. GetProperties reads each listed
 * member from an instance as text, and FormatResource joins the name–value pairs. A type without
 * the attribute yields an empty dictionary and so an empty string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TortaVia.NetTrmp.Audit.Model.Attributes;
using TortaVia.NetTrmp.Audit.Model;
using System.Reflection;

namespace TortaVia.NetTrmp.Audit.BLL
{
    public class ResourceAnalyzer
    {
        //获取所指类定义中所有未被禁止的字段和属性
        public static Dictionary<string, Tuple<MemberInfo, bool, string, string[]>> GetValidMembers(Type classResource)
        {
            // Each tuple holds the member, its IsCompany flag, its description and its value
            // range; members without ResourcePropertyAttribute get false, an empty string and an
            // empty array.
            Dictionary<string, Tuple<MemberInfo, bool, string, string[]>> classMember = new Dictionary<string, Tuple<MemberInfo, bool, string, string[]>>();
            if (Attribute.GetCustomAttribute(classResource, typeof(SupportAuditionAttribute)) != null)
            {
                // GetMembers() returns public members only, including inherited ones; methods and
                // events are filtered out just below.
                MemberInfo[] members = classResource.GetMembers();
                foreach (MemberInfo info in members)
                {
                    if (info.MemberType == MemberTypes.Field || info.MemberType == MemberTypes.Property)
                    {
                        ResourcePropertyAttribute rp = Attribute.GetCustomAttribute(info, typeof(ResourcePropertyAttribute)) as ResourcePropertyAttribute;
                        if (rp == null)
                        {
                            classMember.Add(info.Name, new Tuple<MemberInfo, bool, string, string[]>(info, false, "",new string[]{}));
                        }
                        else if (!rp.Forbidden)
                        {
                            // A null ValueRange is replaced by an empty array, so callers never
                            // receive null in the fourth item.
                            classMember.Add(info.Name, new Tuple<MemberInfo, bool, string,string[]>(info, rp.IsCompany, rp.Description, rp.ValueRange == null ? new string[] { } : rp.ValueRange));
                        }
                    }
                }
            }
            return classMember;
        }
        //根据model类型获取model对象实例的所指属性集合，默认是model定义中所有被标记为属性
        public static Dictionary<string, string> GetProperties(object modelResource)
        {
            Dictionary<string, string> resource = new Dictionary<string, string>();
            if (modelResource != null)
            {
                Dictionary<string, Tuple<MemberInfo, bool, string, string[]>> members = GetValidMembers(modelResource.GetType());
                if (members != null)
                {
                    foreach (KeyValuePair<string, Tuple<MemberInfo, bool, string, string[]>> member in members)
                    {
                        string name = member.Key;
                        // Members whose value is null are still included, with an empty string as
                        // their value.
                        string value = "";
                        if (member.Value.Item1.MemberType == MemberTypes.Property)
                        {
                            PropertyInfo info = member.Value.Item1 as PropertyInfo;
                            if (info != null)
                            {
                                object o = info.GetValue(modelResource, null);
                                if (o != null)
                                {
                                    value = o.ToString();
                                }
                            }
                        }
                        else if (member.Value.Item1.MemberType == MemberTypes.Field)
                        {
                            FieldInfo info = member.Value.Item1 as FieldInfo;
                            if (info != null)
                            {
                                object o = info.GetValue(modelResource);
                                if (o != null)
                                {
                                    value = o.ToString();
                                }
                            }
                        }
                        resource.Add(name, value);
                    }
                }
            }
            return resource;
        }
        //根据model和对象实例获取需要的字符串（反射字段和属性及属性值）
        public static string FormatResource(IAuditBase modelResource)
        {
            StringBuilder builder = new StringBuilder();
            Dictionary<string, string> attributes = GetProperties(modelResource);
            if (attributes != null && attributes.Count > 0)
            {
                foreach (KeyValuePair<string, string> attr in attributes)
                {
                    // For members Name = "A" and Id = 1 this yields "Name`A^Id`1^"; the line below
                    // trims the final caret to give "Name`A^Id`1".
                    builder.AppendFormat("{0}`{1}^", attr.Key, attr.Value);
                }
                // This runs only when at least one pair was written, so the length is at least 1
                // and the removal index is never negative.
                builder.Remove(builder.Length - 1, 1);
            }
            return builder.ToString();
        }
    }
}
