/*
 * PostgreSQL helper used by every DAL class. Each call opens a fresh connection for the customer
 * token, runs one command with positional parameters @p0, @p1 and so on, and disposes everything
 * before returning. Values pass through ToDb, so Guid.Empty and DateTime.MinValue act as null
 * markers across the DAL. Page adds counting and LIMIT/OFFSET on top of Query and Scalar.
 * Fragment, Where, IdList and Covers build SQL text from caller strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;
using TortaVia.NetTrmp.Common.Model;
using TortaVia.NetTrmp.Environment;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// PostgreSQL 访问帮助类：按客户标识连接，参数依次命名为 @p0、@p1 …
    /// </summary>
    public static class DbHelper
    {
        /// <summary>
        /// 打开客户标识对应的连接（配置 ConnectionStrings:&lt;customerToken&gt;）
        /// </summary>
        public static NpgsqlConnection Open(string customerToken)
        {
            var connection = new NpgsqlConnection(NetTrmpEnvironment.GetConnectionString(customerToken));
            connection.Open();
            return connection;
        }

        /// <summary>
        /// 创建命令；Guid.Empty、DateTime.MinValue 与 null 存为 NULL，数组作为 PostgreSQL 数组传入
        /// </summary>
        public static NpgsqlCommand Command(NpgsqlConnection connection, string sql, params object[] args)
        {
            var command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < args.Length; i++)
                command.Parameters.AddWithValue("p" + i, ToDb(args[i]));
            return command;
        }

        /// <summary>
        /// 参数值转为数据库值
        /// </summary>
        public static object ToDb(object value)
        {
            // Callers mark an unset key or an open date bound with Guid.Empty or
            // DateTime.MinValue, and these are sent as NULL.
            if (value == null || (value is Guid && (Guid)value == Guid.Empty) || (value is DateTime && (DateTime)value == DateTime.MinValue))
                return DBNull.Value;
            return value;
        }

        /// <summary>
        /// 查询到 DataTable
        /// </summary>
        public static DataTable Query(string customerToken, string sql, params object[] args)
        {
            using (var connection = Open(customerToken))
            using (var command = Command(connection, sql, args))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// 执行语句，返回影响的行数
        /// </summary>
        public static int Execute(string customerToken, string sql, params object[] args)
        {
            using (var connection = Open(customerToken))
            using (var command = Command(connection, sql, args))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// 取第一行第一列，NULL 为 null
        /// </summary>
        public static object Scalar(string customerToken, string sql, params object[] args)
        {
            using (var connection = Open(customerToken))
            using (var command = Command(connection, sql, args))
            {
                object value = command.ExecuteScalar();
                // ExecuteScalar gives null when there are no rows and DBNull for a NULL value.
                // Both come back as null here, so callers cannot tell them apart.
                return value == DBNull.Value ? null : value;
            }
        }

        /// <summary>
        /// 在一个事务中执行多条语句
        /// </summary>
        public static void InTransaction(string customerToken, Action<NpgsqlConnection> work)
        {
            using (var connection = Open(customerToken))
            using (var transaction = connection.BeginTransaction())
            {
                // work must run its commands on the connection it is given. If work throws, Commit
                // is skipped and disposing the transaction rolls it back.
                work(connection);
                transaction.Commit();
            }
        }

        /// <summary>
        /// 分页查询：pageInfo 为 null 时返回全部行，否则按 LIMIT/OFFSET 取一页并把总行数写回 pageInfo.TotalCount
        /// </summary>
        public static DataTable Page(string customerToken, string sql, string order, PageInfo pageInfo, params object[] args)
        {
            // The count query below uses the unordered sql. The order clause is applied only to
            // the row queries.
            string ordered = string.IsNullOrWhiteSpace(order) ? sql : sql + " order by " + Fragment(order);
            if (pageInfo == null)
                return Query(customerToken, ordered, args);
            pageInfo.TotalCount = Convert.ToInt32(Scalar(customerToken, "select count(*) from (" + sql + ") t", args));
            // A PageSize below 1 is treated as 1. PageIndex is 1-based, and any value below 1
            // means the first page: PageIndex 3 with PageSize 20 gives limit 20 offset 40.
            int size = Math.Max(pageInfo.PageSize, 1);
            int offset = Math.Max(pageInfo.PageIndex - 1, 0) * size;
            return Query(customerToken, ordered + " limit " + size + " offset " + offset, args);
        }

        /// <summary>
        /// 调用方给出的 SQL 片段（条件、排序）：[name] 写法改为 name
        /// </summary>
        public static string Fragment(string fragment)
        {
            // Only single bracketed words are changed: [add_date] desc becomes add_date desc, and
            // the rest of the fragment is left as it is.
            return fragment == null ? null : Regex.Replace(fragment, @"\[(\w+)\]", "$1");
        }

        /// <summary>
        /// 调用方给出的条件拼成 where 子句，空条件为全部行
        /// </summary>
        public static string Where(string strWhere)
        {
            return string.IsNullOrWhiteSpace(strWhere) ? "" : " where " + Fragment(strWhere);
        }

        /// <summary>
        /// 把 "'a','b'" 或 "a|b|" 形式的 ID 列表解析为 Guid 数组
        /// </summary>
        public static Guid[] IdList(string idList)
        {
            // Both commas and pipes split the text, and each piece loses spaces and single quotes,
            // so "'a', 'b'" and "a|b|" give the same two Guids. Null or empty input gives an empty
            // array. A piece that is not a Guid makes Guid.Parse throw.
            return (idList ?? "").Split(new[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim().Trim('\'').Trim()).Where(s => s.Length > 0).Select(Guid.Parse).ToArray();
        }

        /// <summary>
        /// 机构范围：机构ID等于成员机构，或以成员机构加 ':' 开头（SQL 条件，两个参数为列或参数名）
        /// </summary>
        public static string Covers(string memberCompany, string company)
        {
            // Both arguments are SQL text, not values. With member company HQ, the condition
            // matches HQ and HQ:East but not HQX, because the prefix must include the colon.
            return string.Format("({1} = {0} or {1} like {0} || ':%')", memberCompany, company);
        }
    }
}
