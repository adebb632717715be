/*
 * Wraps one PostgreSQL connection and one transaction per instance: the constructor opens both,
 * and every command built here joins that transaction. Nothing is kept unless Commit is called
 * before Dispose. Query, Row, Scalar and Execute bind their args by position, and Insert builds
 * its column list from a model's properties before going through Execute.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// POS 数据库帮助类：连接取自 EPos，每次调用一个事务，值一律作参数（@p0、@p1…）
    /// </summary>
    public class DbHelper : IDisposable
    {
        private NpgsqlConnection conn;
        private NpgsqlTransaction tran;

        public DbHelper()
        {
            conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["EPos"].ConnectionString);
            conn.Open();
            tran = conn.BeginTransaction();
        }

        private NpgsqlCommand Command(string sql, object[] args)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, conn, tran);
            for (int i = 0; i < args.Length; i++)
            {
                // The parameter for args[i] is named p followed by i, matching @p0, @p1 in the
                // SQL; null is sent as DBNull.Value so it reaches the server as SQL NULL.
                cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        /// <summary>
        /// 查询：每行为 列名→值
        /// </summary>
        public List<Dictionary<string, object>> Query(string sql, params object[] args)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            using (NpgsqlCommand cmd = Command(sql, args))
            using (NpgsqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // SQL NULL becomes a C# null in the row, and if a column name repeats, its
                        // last value wins.
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        public Dictionary<string, object> Row(string sql, params object[] args)
        {
            // Returns null when the query has no rows; any later rows are read and discarded.
            return Query(sql, args).FirstOrDefault();
        }

        public object Scalar(string sql, params object[] args)
        {
            using (NpgsqlCommand cmd = Command(sql, args))
            {
                object value = cmd.ExecuteScalar();
                // SQL NULL comes back as null, and ExecuteScalar also gives null when there are no
                // rows, so callers see both cases the same way.
                return value is DBNull ? null : value;
            }
        }

        public int Execute(string sql, params object[] args)
        {
            using (NpgsqlCommand cmd = Command(sql, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 按模型的属性名插入一行，extra 为追加的 列名,值
        /// </summary>
        public int Insert(string table, object model, params object[] extra)
        {
            // Column names are the model's public property names in lower case, so hangUp becomes
            // hangup; each value is read at the moment of the call.
            Dictionary<string, object> values = model.GetType().GetProperties().ToDictionary(p => p.Name.ToLower(), p => p.GetValue(model));
            for (int i = 0; i < extra.Length; i += 2)
            {
                // extra must hold name, value pairs, such as ("billno", "B1"). A name the model
                // already produced overwrites that property's value.
                values[(string)extra[i]] = extra[i + 1];
            }
            string names = string.Join(",", values.Keys);
            // Placeholders follow key order, and values.Values enumerates in the same order, so
            // @p0 lines up with the first column.
            string places = string.Join(",", values.Keys.Select((k, i) => "@p" + i));
            return Execute("INSERT INTO " + table + " (" + names + ") VALUES (" + places + ")", values.Values.ToArray());
        }

        public void Commit()
        {
            tran.Commit();
        }

        public void Dispose()
        {
            // Disposing the connection ends the transaction too, so changes made without a prior
            // Commit are not kept.
            conn.Dispose();
        }
    }
}
