// Stand-in for the Cloud.Public framework and SQL Server: a row and a list of rows.
using System;
using System.Collections.Generic;

namespace Cloud.Public
{
    /// <summary>
    /// 一行数据：列名（不分大小写）对应值
    /// </summary>
    public class DbObject : Dictionary<string, object>
    {
        public DbObject() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public string GetString(string name)
        {
            return Convert.ToString(this[name]);
        }

        public int GetInt32(string name)
        {
            return Convert.ToInt32(this[name]);
        }
    }

    /// <summary>
    /// 多行数据
    /// </summary>
    public class DbArray : List<DbObject>
    {
    }
}
