// Stand-in for the Cloud.Public framework and SQL Server: the request's parameters.
using System.Collections.Generic;

namespace Cloud.Public.Entity
{
    /// <summary>
    /// 请求参数
    /// </summary>
    public class CloudParamEntity
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void Add(string name, string value)
        {
            values[name] = value;
        }

        /// <summary>
        /// 参数；没有该参数时 Value 为 null
        /// </summary>
        public KeyValuePair<string, string> Get(string name)
        {
            values.TryGetValue(name, out string value);
            return new KeyValuePair<string, string>(name, value);
        }
    }
}
