// Stand-in for the Cloud.Public framework and SQL Server: runs T-SQL on a private in-memory SQLite database,
// turning into SQLite only the T-SQL forms that DAOrder and schema.sql use.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Cloud.Public
{
    /// <summary>
    /// 数据库会话：一个连接，临时表在其生命期内保留
    /// </summary>
    public class DbBase
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>
        /// 括号成对的一段文字
        /// </summary>
        private const string Balanced = @"(?:[^()]|(?<d>\()|(?<-d>\)))*?(?(d)(?!))";

        private readonly SqliteConnection connection = new SqliteConnection("Data Source=:memory:");

        public DbBase()
        {
            connection.Open();
            // CHARINDEX here always matches by ordinal rules ignoring case, whereas in SQL Server
            // case sensitivity follows the collation.
            connection.CreateFunction("CHARINDEX", (string text, string within) => within.IndexOf(text, StringComparison.OrdinalIgnoreCase) + 1);
        }

        public DbArray Query(string sql, object param)
        {
            DbArray rows = new DbArray();
            using (IDataReader reader = connection.ExecuteReader(Translate(sql), param))
            {
                while (reader.Read())
                {
                    DbObject row = new DbObject();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        public DbObject QueryItem(string sql, object param)
        {
            return Query(sql, param).FirstOrDefault();
        }

        public void Execute(string sql, object param)
        {
            connection.Execute(Translate(sql), param);
        }

        public void Insert(string table, object data)
        {
            DbObject values = Fields(data);
            Execute("INSERT INTO " + table + " (" + string.Join(",", values.Keys) + ") VALUES (@" + string.Join(",@", values.Keys) + ")", values);
        }

        public void Update(string table, object data, object where)
        {
            DbObject values = Fields(data);
            string sets = string.Join(",", values.Keys.Select(name => name + " = @" + name));
            Execute("UPDATE " + table + " SET " + sets + Where(where, values), values);
        }

        public void Delete(string table, object where)
        {
            DbObject values = new DbObject();
            Execute("DELETE FROM " + table + Where(where, values), values);
        }

        /// <summary>
        /// 分页查询：所请求的页放入 pt.Data
        /// </summary>
        public DbPageTable PageQuery(DbPageTable pt, object param)
        {
            DbObject values = Fields(param);
            pt.Data = Query("SELECT * " + Page(pt, values), values);
            return pt;
        }

        /// <summary>
        /// 分页查询：所请求的页放入临时表 pt.MainTempTable
        /// </summary>
        public void PageExecTempTable(DbPageTable pt, object param)
        {
            DbObject values = Fields(param);
            pt.MainTempTable = "#page";
            Execute("IF OBJECT_ID('tempdb..#page') <> 0 DROP TABLE #page\nSELECT * INTO #page " + Page(pt, values), values);
        }

        /// <summary>
        /// 统计 pt.Total，返回所请求页的 FROM 子句
        /// </summary>
        private string Page(DbPageTable pt, DbObject values)
        {
            pt.Total = Convert.ToInt32(QueryItem("SELECT COUNT(*) AS total FROM (" + pt.Sql + ") AS t", values)["total"]);
            values["page_size"] = pt.PageSize;
            values["page_skip"] = (pt.PageIndex - 1) * pt.PageSize;
            return "FROM (" + pt.Sql + ") AS t ORDER BY " + pt.PrimaryKey + " LIMIT @page_size OFFSET @page_skip";
        }

        /// <summary>
        /// WHERE 子句；条件值以 where_ 前缀加入 values
        /// </summary>
        private static string Where(object where, DbObject values)
        {
            List<string> terms = new List<string>();
            foreach (KeyValuePair<string, object> field in Fields(where))
            {
                values["where_" + field.Key] = field.Value;
                terms.Add(field.Key + " = @where_" + field.Key);
            }
            return " WHERE " + string.Join(" AND ", terms);
        }

        /// <summary>
        /// 匿名对象或 DbObject 的名称与值；null 为空
        /// </summary>
        private static DbObject Fields(object data)
        {
            DbObject fields = new DbObject();
            if (data is IDictionary<string, object> row)
            {
                foreach (KeyValuePair<string, object> field in row)
                {
                    fields[field.Key] = field.Value;
                }
            }
            else if (data != null)
            {
                foreach (PropertyInfo property in data.GetType().GetProperties())
                {
                    fields[property.Name] = property.GetValue(data);
                }
            }
            return fields;
        }

        /// <summary>
        /// T-SQL 批处理转为 SQLite 语句
        /// </summary>
        private static string Translate(string sql)
        {
            // Everything from -- to the end of the line is dropped, even inside a quoted string,
            // whereas SQL Server keeps -- within a string literal as text.
            sql = Regex.Replace(sql, "--[^\n]*", "");
            sql = Regex.Replace(sql, @"\bdbo\.", "", Options);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", Options);
            // Only a + that touches a quoted literal becomes ||. A + between two string columns
            // stays numeric addition under SQLite, whereas SQL Server would join the strings.
            sql = Regex.Replace(sql, @"(?<='\s*)\+|\+(?=\s*')", "||");
            sql = Repeat(sql, @"\(\s*SELECT\s+TOP\s+(\d+)\s+(" + Balanced + @")\)", "(SELECT $2 LIMIT $1)");
            sql = Repeat(sql, @"\bCAST\((" + Balanced + @")\s+AS\s+NUMERIC\s*\(\s*\d+\s*,\s*(\d+)\s*\)\)", "ROUND($1, $2)");
            sql = Regex.Replace(sql, @"\bIF\s+OBJECT_ID\('tempdb\.\.(#\w+)'\)\s*<>\s*0\s+DROP\s+TABLE\s+#\w+", "DROP TABLE IF EXISTS $1", Options);
            List<string> statements = new List<string>();
            foreach (string statement in Regex.Split(sql, @"(?<!\bALL\s*|\(\s*)\n(?=\s*(?:CREATE|DROP|SELECT|INSERT|UPDATE|DELETE)\b)", Options))
            {
                if (statement.Trim() == "")
                {
                    continue;
                }
                string text = Regex.Replace(statement, @"^\s*SELECT\s+(?:TOP\s+(\d+)\s+)?(.*?)\s+INTO\s+(#\w+)\s+(FROM\s.*)$",
                    m => "CREATE TEMP TABLE " + m.Groups[3] + " AS SELECT " + m.Groups[2] + " " + m.Groups[4] + (m.Groups[1].Success ? " LIMIT " + m.Groups[1] : ""), Options);
                text = Regex.Replace(text, @"^\s*UPDATE\s+(\w+)\s+SET\s+(.*?)\s+FROM\s+(\S+)\s+AS\s+\1\s+INNER\s+JOIN\s+(.*)\s+ON\s+(.*)$",
                    m => "UPDATE " + m.Groups[3] + " AS " + m.Groups[1] + " SET " + Regex.Replace(m.Groups[2].Value, @"\b" + m.Groups[1] + @"\.(\w+)(?=\s*=)", "$1")
                        + " FROM " + m.Groups[4] + " WHERE " + m.Groups[5], Options);
                statements.Add(text);
            }
            return Regex.Replace(string.Join(";\n", statements), @"#\w+", "\"$0\"");
        }

        /// <summary>
        /// 反复替换，直到嵌套的也换完
        /// </summary>
        private static string Repeat(string sql, string pattern, string replacement)
        {
            string before;
            do
            {
                before = sql;
                sql = Regex.Replace(sql, pattern, replacement, Options);
            }
            while (sql != before);
            return sql;
        }
    }
}
