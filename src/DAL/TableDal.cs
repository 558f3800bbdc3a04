/*
 * Generic single-table data access for the audit DAL classes. Each subclass supplies a table, a
 * key column and optionally a delete-flag column, and inherits exists, insert, update, delete, get
 * and list methods built as SQL text. Rows map to models when a column name, with underscores
 * removed, matches a public property ignoring case (PropertyFor, overridable). Writes first read
 * the table's columns, cached per table name from a limit-0 query, and send only the columns that
 * have a property. Deletes set the flag to 1 unless DeleteFlag is null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Npgsql;
using TortaVia.NetTrmp.Common.Model;

namespace TortaVia.NetTrmp.Audit.DAL
{
    /// <summary>
    /// 单表的通用数据访问：列名去掉 "_" 后不分大小写即为模型的属性名。
    /// 有删除标志列的表（deleteFlag）删除时只置标志为 1。
    /// </summary>
    public abstract class TableDal<T> where T : class, new()
    {
        /// <summary>
        /// A static field of a generic class exists once per closed type T, and inside it entries
        /// are keyed by table name only. The column list fetched with the first caller's
        /// customerToken is reused for every later token.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DataColumn[]> columns = new ConcurrentDictionary<string, DataColumn[]>();

        /// <summary>表名</summary>
        protected readonly string Table;
        /// <summary>主键列</summary>
        protected readonly string Key;
        /// <summary>删除标志列，null 为物理删除</summary>
        protected readonly string DeleteFlag;

        protected TableDal(string table, string key, string deleteFlag = "del_sign")
        {
            Table = table;
            Key = key;
            DeleteFlag = deleteFlag;
        }

        #region 映射
        /// <summary>
        /// 列对应的模型属性，没有时为 null
        /// </summary>
        protected virtual PropertyInfo PropertyFor(Type modelType, string column)
        {
            // For example, step_order_no becomes steporderno, which matches StepOrderNo.
            return modelType.GetProperty(column.Replace("_", ""), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        /// <summary>
        /// 一行转为模型；NULL 保持属性的默认值
        /// </summary>
        protected TModel ToModel<TModel>(DataRow row) where TModel : new()
        {
            var model = new TModel();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo property = PropertyFor(typeof(TModel), column.ColumnName);
                // Columns with no writable matching property are skipped, so extra columns from
                // joins are ignored; a NULL leaves the property's default, for example Guid.Empty
                // or 0.
                if (property != null && property.CanWrite && row[column] != DBNull.Value)
                    property.SetValue(model, ChangeType(row[column], property.PropertyType));
            }
            return model;
        }

        /// <summary>
        /// 表转为模型列表
        /// </summary>
        protected List<T> ToList(DataTable table)
        {
            // ToModel<T> is used as a method group, so each row gets a fresh model.
            return table.Rows.Cast<DataRow>().Select(ToModel<T>).ToList();
        }

        /// <summary>
        /// 第一行的模型，没有时为 null
        /// </summary>
        protected T First(DataTable table)
        {
            return table.Rows.Count == 0 ? null : ToModel<T>(table.Rows[0]);
        }

        private static object ChangeType(object value, Type type)
        {
            // A value that already has the target type, or that is not IConvertible (a Guid, for
            // example), passes through unchanged. Anything else goes through Convert.ChangeType,
            // so a long from the database can fill an int property.
            return type.IsInstanceOfType(value) || !(value is IConvertible) ? value : Convert.ChangeType(value, type);
        }

        /// <summary>
        /// 表的列（名称与类型）
        /// </summary>
        protected DataColumn[] Columns(string customerToken)
        {
            // limit 0 returns no rows but the full column schema. Under concurrent first calls
            // GetOrAdd may run the query more than once, and only one result is stored.
            return columns.GetOrAdd(Table, t => DbHelper.Query(customerToken, "select * from " + t + " limit 0").Columns.Cast<DataColumn>().ToArray());
        }

        /// <summary>
        /// 模型中能写入表的列及其值
        /// </summary>
        private List<KeyValuePair<string, object>> Values(string customerToken, T model)
        {
            var values = new List<KeyValuePair<string, object>>();
            foreach (DataColumn column in Columns(customerToken))
            {
                PropertyInfo property = PropertyFor(typeof(T), column.ColumnName);
                // Properties with no table column are never sent, and columns with no property are
                // left out of the statement.
                if (property != null)
                {
                    object value = property.GetValue(model);
                    // Each value is converted to the column's .NET type so the parameter matches
                    // the column; null stays null.
                    values.Add(new KeyValuePair<string, object>(column.ColumnName, value == null ? null : ChangeType(value, column.DataType)));
                }
            }
            return values;
        }
        #endregion

        #region 基本方法
        /// <summary>是否存在该记录</summary>
        public bool Exists(string customerToken, Guid id)
        {
            return Convert.ToInt32(DbHelper.Scalar(customerToken, "select count(*) from " + Table + " where " + Key + " = @p0", id)) > 0;
        }

        /// <summary>增加一条数据</summary>
        public bool Add(string customerToken, T model)
        {
            using (var connection = DbHelper.Open(customerToken))
                return Insert(connection, customerToken, model) > 0;
        }

        /// <summary>在给定的连接（事务）中插入一条数据；主键为 Guid.Empty 时先给模型一个新的主键</summary>
        protected int Insert(NpgsqlConnection connection, string customerToken, T model)
        {
            // The key column must map to a model property, or key is null here. A Guid key of
            // Guid.Empty gets a new Guid written back into the model, so the caller can read the
            // generated ID afterwards.
            PropertyInfo key = PropertyFor(typeof(T), Key);
            if (key.PropertyType == typeof(Guid) && (Guid)key.GetValue(model) == Guid.Empty)
                key.SetValue(model, Guid.NewGuid());
            var values = Values(customerToken, model);
            // Columns and placeholders share one order; for example proj_id and proj_name give
            // "insert into audit_proj (proj_id, proj_name) values (@p0, @p1)".
            string sql = string.Format("insert into {0} ({1}) values ({2})", Table, string.Join(", ", values.Select(v => v.Key)),
                string.Join(", ", values.Select((v, i) => "@p" + i)));
            using (var command = DbHelper.Command(connection, sql, values.Select(v => v.Value).ToArray()))
                return command.ExecuteNonQuery();
        }

        /// <summary>更新一条数据（按主键）；模型中为 DateTime.MinValue 的日期列保持原值</summary>
        public virtual bool Update(string customerToken, T model)
        {
            var values = Values(customerToken, model);
            // The key value is taken before it is removed below; First needs the key column to map
            // to a model property.
            object key = values.First(v => v.Key == Key).Value;
            // The key leaves the set list because it goes in the where clause. Unset dates
            // (DateTime.MinValue) are dropped so they keep their stored value.
            values.RemoveAll(v => v.Key == Key || DateTime.MinValue.Equals(v.Value));
            // Set columns take @p0 to @p(n-1) and the key takes @pn; for example two remaining
            // columns give "set a = @p0, b = @p1 where key = @p2", and the key is appended last to
            // match.
            string sql = string.Format("update {0} set {1} where {2} = @p{3}", Table, string.Join(", ", values.Select((v, i) => v.Key + " = @p" + i)), Key, values.Count);
            return DbHelper.Execute(customerToken, sql, values.Select(v => v.Value).Concat(new[] { key }).ToArray()) > 0;
        }

        /// <summary>删除一条数据</summary>
        public bool Delete(string customerToken, Guid id)
        {
            return DeleteWhere(customerToken, Key + " = @p0", null, id) > 0;
        }

        /// <summary>删除一条数据，记下删除人</summary>
        public bool Delete(string customerToken, Guid id, string del_emp_id)
        {
            return DeleteWhere(customerToken, Key + " = @p0", del_emp_id, id) > 0;
        }

        /// <summary>批量删除数据（"'a','b'" 或 "a|b|" 形式的列表）</summary>
        public bool DeleteList(string customerToken, string idList)
        {
            // DbHelper.IdList turns the list text into a single parameter that any(@p0) matches
            // against.
            return DeleteWhere(customerToken, Key + " = any(@p0)", null, DbHelper.IdList(idList)) > 0;
        }

        /// <summary>批量删除数据，记下删除人</summary>
        public bool DeleteList(string customerToken, string idList, string del_emp_id)
        {
            return DeleteWhere(customerToken, Key + " = any(@p0)", del_emp_id, DbHelper.IdList(idList)) > 0;
        }

        /// <summary>
        /// 删除符合条件的行：有删除标志时置 1（并记下删除人），否则物理删除；返回行数
        /// </summary>
        protected int DeleteWhere(string customerToken, string condition, string del_emp_id, params object[] args)
        {
            if (DeleteFlag == null)
                return DbHelper.Execute(customerToken, "delete from " + Table + " where " + condition, args);
            // The del_emp_id placeholder is numbered args.Length so it follows the caller's
            // parameters; for example one ID argument gives "del_emp_id = @p1", and del_emp_id is
            // appended last. A physical delete ignores del_emp_id.
            string sql = "update " + Table + " set " + DeleteFlag + " = 1" + (del_emp_id == null ? "" : ", del_emp_id = @p" + args.Length) + " where " + condition;
            return DbHelper.Execute(customerToken, sql, del_emp_id == null ? args : args.Concat(new object[] { del_emp_id }).ToArray());
        }

        /// <summary>得到一个对象实体</summary>
        public T GetModel(string customerToken, Guid id)
        {
            // No delete-flag filter is applied, so flagged rows are returned as well.
            return First(DbHelper.Query(customerToken, "select * from " + Table + " where " + Key + " = @p0", id));
        }

        /// <summary>获得数据列表（调用方的条件，空为全部）</summary>
        public DataTable GetList(string customerToken, string strWhere)
        {
            return DbHelper.Query(customerToken, "select * from " + Table + DbHelper.Where(strWhere));
        }

        /// <summary>获得前几行数据（Top 不大于 0 时为全部）</summary>
        public DataTable GetList(string customerToken, int Top, string strWhere, string filedOrder)
        {
            // Order and limit are added only when given; a Top of 0 or less leaves the limit out.
            string sql = "select * from " + Table + DbHelper.Where(strWhere)
                + (string.IsNullOrWhiteSpace(filedOrder) ? "" : " order by " + DbHelper.Fragment(filedOrder)) + (Top > 0 ? " limit " + Top : "");
            return DbHelper.Query(customerToken, sql);
        }

        /// <summary>分页获取数据列表</summary>
        public DataTable GetList(string customerToken, string strWhere, PageInfo pageInfo)
        {
            // The key column is passed to DbHelper.Page together with the query.
            return DbHelper.Page(customerToken, "select * from " + Table + DbHelper.Where(strWhere), Key, pageInfo);
        }

        /// <summary>按主键取一列的文本值，没有时为 null</summary>
        protected string Lookup(string customerToken, string column, Guid id)
        {
            // The column name is concatenated into the SQL, so callers pass fixed names; a value
            // that is not text comes back as null through as.
            return DbHelper.Scalar(customerToken, "select " + column + " from " + Table + " where " + Key + " = @p0", id) as string;
        }

        /// <summary>有效行中最大的排序号，没有时为 0</summary>
        public int GetMaxOrderNo(string customerToken)
        {
            // Filters on the del_sign column by name, not on DeleteFlag; coalesce gives 0 when
            // there are no live rows.
            return Convert.ToInt32(DbHelper.Scalar(customerToken, "select coalesce(max(order_no), 0) from " + Table + " where del_sign = 0"));
        }
        #endregion
    }
}
