// Stand-in for the Cloud.Public framework and SQL Server: one page of a query.
namespace Cloud.Public
{
    /// <summary>
    /// 分页查询：Sql 按 PrimaryKey 排序，取第 PageIndex 页（从 1 开始）
    /// </summary>
    public class DbPageTable
    {
        public string Sql { get; set; }
        public string PrimaryKey { get; set; }
        public int PageIndex { get; set; } = 1;
        public int PageSize { get; set; } = 20;
        public int Total { get; set; }
        public DbArray Data { get; set; }
        public string MainTempTable { get; set; }
    }
}
