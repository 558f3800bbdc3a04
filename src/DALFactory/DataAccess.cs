/*
 * Builds a data access object for an interface by scanning this assembly for the first concrete
 * class that implements it and calling its parameterless constructor.
 */
using System;
using System.Linq;

namespace TortaVia.NetTrmp.Audit.DALFactory
{
    /// <summary>
    /// 数据访问层的创建
    /// </summary>
    public static class DataAccess
    {
        /// <summary>
        /// 创建本程序集中实现接口 T 的数据访问类的实例
        /// </summary>
        public static T CreatDalInstace<T>() where T : class
        {
            Type type = typeof(DataAccess).Assembly.GetTypes()
                .First(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
            return (T)Activator.CreateInstance(type);
        }
    }
}
