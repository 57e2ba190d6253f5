/*
 * Builds SQL Server query text in StringBuilders and runs it through the passed DbBase for a shop
 * front. It covers home-page images and links, style browsing and detail (colors, sizes, images,
 * paired styles), delivery contacts, paged order lists with computed totals, favorites, and
 * deletion of order lines. Inputs come from CloudParamEntity via p.Get(name).Value or from
 * DbObject getters. They are bound as anonymous objects whose property names match the @
 * placeholders. Paged methods fill pt.Sql and pt.PrimaryKey before calling db. The three rate
 * fields are the only instance state, and only GetGoodsOrderInfo reads them, pasting them into its
 * SQL text.
 */
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;

namespace GARLAVEX.WeiXin.DataAccess
{
    public class DAOrder
    {
        /// <summary>
        /// Surcharge fractions added to an order subtotal when the order's matching flag is 1. For
        /// example, a 100 subtotal with all three flags set totals 100 + 8 + 6 + 10 = 124.
        /// </summary>
        private double logistics_rate = 0.08;
        private double install_rate = 0.06;
        private double tax_rate = 0.1;

        /// <summary>
        /// 首页背景图片
        /// </summary>
        public DbArray GetHomeImageUrl(DbBase db, string id)
        {
            StringBuilder sql = new StringBuilder();
            // LEFT JOINs keep every home image even when its styleid matches no style. The style
            // and look-type columns then come back null. Rows are sorted only by showorder.
            sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(30)) AS id,a.image_url,type_name,a.st_text,a.islogo,
       a.autoplay,a.interval,a.duration,isjump,a.styleid,CAST(ISNULL(b.id,'') AS VARCHAR(30)) AS style_id,
	   CAST(c.id AS VARCHAR(30)) AS st_type_id,c.lookid AS st_type_lookid,
	   c.name AS st_type_name,c.group_name AS st_type_group_name,c.image_url AS st_type_image_url
FROM dbo.b_home_image AS a
LEFT JOIN b_style AS b ON a.styleid = b.styleid
LEFT JOIN b_looksub as c on b.st_type = c.id
ORDER BY a.showorder");

            return db.Query(sql.ToString(), new
            {

            });
        }

        /// <summary>
        /// 首页链接
        /// </summary>
        /// <param name="id">首页编码</param>
        public DbArray GetHomeImageUrlLink(DbBase db, string id)
        {
            StringBuilder sql = new StringBuilder();
            // Only links whose code equals @id are returned. Within one showorder, a null isvideo
            // maps to 99, so those links sort after links with isvideo 0 or 1.
            sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(30)) AS id,a.code,ISNULL(istext,0) AS istext,link_url,a.isvideo,link_text,isbold,iscenter,
       col_number,a.showorder,margin_top,margin_bottom,a.styleid,CAST(ISNULL(b.id,'') AS VARCHAR(30)) AS style_id,
	   CAST(c.id AS VARCHAR(30)) AS st_type_id,c.lookid AS st_type_lookid,
       c.name AS st_type_name,c.group_name AS st_type_group_name,c.image_url AS st_type_image_url
FROM b_home_link AS a
LEFT JOIN b_style AS b ON a.styleid = b.styleid
LEFT JOIN b_looksub as c on b.st_type = c.id
WHERE a.code = @id
ORDER BY a.code,a.showorder,ISNULL(CAST(a.isvideo AS INT), 99)");

            return db.Query(sql.ToString(), new
            {
                id = id,
            });
        }

        #region 款式
        /// <summary>
        /// 商品筛选一级列表
        /// </summary>
        public DbArray GetGoodsTypeInfo(DbBase db, string group_name)
        {
            StringBuilder sql = new StringBuilder();
            // The fixed code '1007' limits the list to one group of b_looksub rows. The filter
            // clauses below are appended after this WHERE.
            sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(30)) AS id,a.lookid,a.name,a.group_name,image_url
FROM dbo.b_looksub AS a
WHERE a.code = '1007'");
            // A blank or null group_name adds no filter, so every row with code '1007' is
            // returned. The parameter is still bound either way.
            if (!string.IsNullOrWhiteSpace(group_name))
            {
                sql.AppendLine("AND a.group_name = @group_name");
            }
            sql.AppendLine("ORDER BY a.showorder,a.lookid,a.name");

            return db.Query(sql.ToString(), new
            {
                group_name = group_name
            });
        }

        /// <summary>
        /// 获取搜索
        /// </summary>
        public DbPageTable GetGoodsSearchInfo(DbBase db, DbPageTable pt, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"
SELECT CAST(b.id AS VARCHAR(30)) AS id,a.st_type,MAX(b.group_name) AS group_name,
       MAX(b.name) AS st_type_name,MAX(a.styleid) AS styleid,a.s_name
FROM dbo.b_style AS a
INNER JOIN b_looksub AS b ON a.st_type = b.id
WHERE a.states = 2");
            // The search text is matched as a substring, so % or _ typed by the user act as LIKE
            // wildcards.
            if (p.Get("search").Value.Trim() != "")
            {
                sql.AppendLine("AND a.s_name LIKE '%' + @search + '%'");
            }
            else
            {
                //没有查询的都不显示
                sql.AppendLine("AND 1 = 2");
            }
            // One row comes back per look type and style name. When several styles in a type share
            // a name, MAX keeps a single styleid for them.
            sql.AppendLine("GROUP BY b.id,a.st_type,a.s_name");

            pt.Sql = sql.ToString();
            // PrimaryKey is given a comma-separated column list. GetGoodsOrderInfo also appends
            // such a list after ORDER BY, which is why the lists may carry DESC.
            pt.PrimaryKey = "st_type_name,styleid,s_name";
            return db.PageQuery(pt, new
            {
                id = p.Get("id").Value,
                search = p.Get("search").Value
            });
        }

        /// <summary>
        /// 获取商品类型列表
        /// </summary>
        public DbPageTable GetGoodsTypeSubInfo(DbBase db, DbPageTable pt, DbObject obj, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            // Only isVip equal to 1 selects the query that returns vip_price. Any other value
            // returns rows without that column.
            if (obj.GetInt32("isVip") == 1)
            {
                // The first branch takes styles whose own st_type is @id. The second adds styles
                // linked to @id through b_style_type, but only when @id differs from their own
                // st_type, so a style is not listed twice by both branches.
                sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(30)) AS id,a.styleid,a.s_name,a.x_price,a.vip_price,a.isvideo,
       a.graphic,a.image_url,a.cr_date,a.showorder
FROM dbo.b_style AS a
WHERE a.st_type = @id AND a.states = 2 AND a.s_name LIKE '%' + @search + '%'
UNION ALL
SELECT CAST(a.id AS VARCHAR(30)) AS id,a.styleid,a.s_name,a.x_price,a.vip_price,a.isvideo,
       a.graphic,a.image_url,a.cr_date,a.showorder
FROM dbo.b_style AS a
INNER JOIN b_style_type AS b ON a.id = b.style_id
WHERE b.type_id = @id AND a.states = 2 
AND a.s_name LIKE '%' + @search + '%'  
AND a.st_type != b.type_id");
            }
            else
            {
                sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(30)) AS id,a.styleid,a.s_name,a.x_price,
       a.isvideo,a.graphic,a.image_url,a.cr_date,a.showorder
FROM dbo.b_style AS a
WHERE a.st_type = @id AND a.states = 2 AND a.s_name LIKE '%' + @search + '%'
UNION ALL
SELECT CAST(a.id AS VARCHAR(30)) AS id,a.styleid,a.s_name,a.x_price,a.isvideo,
       a.graphic,a.image_url,a.cr_date,a.showorder
FROM dbo.b_style AS a
INNER JOIN b_style_type AS b ON a.id = b.style_id
WHERE b.type_id = @id AND a.states = 2 
AND a.s_name LIKE '%' + @search + '%'
AND a.st_type != b.type_id");
            }

            pt.Sql = sql.ToString();
            pt.PrimaryKey = "showorder,cr_date DESC,styleid";
            // A null search becomes an empty string, so LIKE '%%' matches every non-null style
            // name.
            return db.PageQuery(pt, new
            {
                id = p.Get("id").Value,
                search = p.Get("search").Value ?? ""
            });
        }

        /// <summary>
        /// 获取商品款式的具体信息
        /// </summary>
        public DbObject GetGoodsSubInfo(DbBase db, DbObject obj, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            // Copies the one style into #temp with retail_nums set to 0, then overwrites that
            // count. The aggregate subquery has no GROUP BY, so it always yields one row: its SUM
            // is null when no confirmed sale (sure > 0) exists, and ISNULL turns that into 0.
            // Dropping #temp first lets the batch run again on the same connection.
            sql.AppendLine(@"
IF OBJECT_ID('tempdb..#temp')<>0 drop table #temp
SELECT TOP 1 CAST(a.id AS VARCHAR(30)) AS id,a.styleid,a.s_name,a.x_price,a.vip_price,isvideo,graphic,
       a.comment,a.sell_day,0 AS retail_nums,a.image_url
INTO #temp
FROM dbo.b_style AS a
WHERE a.id = @id
ORDER BY a.cr_date DESC,a.styleid

--累计销售
UPDATE a SET a.retail_nums = ISNULL(b.retail_nums,0)
FROM #temp AS a
INNER JOIN (
    SELECT SUM(nums) AS retail_nums
    FROM u_retail AS a
    INNER JOIN u_retailsub AS b ON a.id = b.code
    INNER JOIN b_clothing AS c ON b.clothing_id = c.id
    INNER JOIN #temp AS d ON c.style_id = d.id
    WHERE a.sure > 0
) AS b ON 1 = 1

SELECT * FROM #temp");

            return db.QueryItem(sql.ToString(), new
            {
                id = p.Get("id").Value
            });
        }

        /// <summary>
        /// 获取商品款式的颜色
        /// </summary>
        public DbArray GetGoodsColorSubInfo(DbBase db, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            // Lists only active color rows (states = 1) for which at least one b_clothing item
            // exists with this style and color. Colors without stock items are hidden.
            sql.AppendLine(@"
SELECT CAST(b.id AS VARCHAR(100)) AS id,b.colorid,b.color_name,a.image_url
FROM dbo.b_stylesubc AS a
INNER JOIN dbo.b_color AS b ON a.color_id = b.id
WHERE a.style_id = @id 
AND a.states = 1
AND EXISTS(SELECT TOP 1 1 FROM dbo.b_clothing AS t1 WHERE t1.style_id = a.style_id AND t1.color_id = a.color_id)
ORDER BY b.showorder,b.colorid,b.color_name");

            return db.Query(sql.ToString(), new
            {
                id = p.Get("id").Value
            });
        }

        /// <summary>
        /// 获取商品款式的尺寸
        /// </summary>
        public DbArray GetGoodsSizeSubInfo(DbBase db, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            // Follows the same rule as the color list. A size appears only if it is active and at
            // least one b_clothing item exists for this style and size.
            sql.AppendLine(@"
SELECT CAST(b.id AS VARCHAR(100)) AS id,b.sizeid,b.size_name
FROM dbo.b_stylesubs AS a
INNER JOIN dbo.b_size AS b ON a.size_id = b.id
WHERE a.style_id = @id 
AND a.states = 1
AND EXISTS(SELECT TOP 1 1 FROM dbo.b_clothing AS t1 WHERE t1.style_id = a.style_id AND t1.size_id = a.size_id)
ORDER BY b.showorder,b.sizeid,b.size_name");

            return db.Query(sql.ToString(), new
            {
                id = p.Get("id").Value
            });
        }

        /// <summary>
        /// 获取商品款式的图片
        /// </summary>
        public DbArray GetGoodsImageSubInfo(DbBase db, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            // Rows with a null or empty image_url are skipped, and the newest image comes first.
            sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(100)) AS id,a.image_url
FROM dbo.b_styleimage AS a
WHERE a.style_id = @id AND ISNULL(a.image_url,'') != ''
ORDER BY a.cr_date DESC");

            return db.Query(sql.ToString(), new
            {
                id = p.Get("id").Value
            });
        }

        /// <summary>
        /// 商品搭配款
        /// </summary>
        public DbArray GetGoodsTypeAssortInfo(DbBase db, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            // b_stylepair links a style to its paired styles. Only paired styles in state 2 are
            // shown, the same state the browsing queries require.
            sql.AppendLine(@"
SELECT CAST(b.id AS VARCHAR(30)) AS id,b.styleid,b.s_name,b.x_price,b.vip_price,b.image_url
FROM dbo.b_stylepair AS a
INNER JOIN dbo.b_style AS b ON a.pair_id = b.id
WHERE a.style_id = @id AND b.states = 2
ORDER BY b.cr_date DESC,b.styleid");

            return db.Query(sql.ToString(), new
            {
                id = p.Get("id").Value
            });
        }
        #endregion

        #region 订单
        /// <summary>
        /// 获取物流信息
        /// </summary>
        public DbArray GetLogisticsInfo(DbBase db, string openid)
        {
            StringBuilder sql = new StringBuilder();
            // The customer is found by WeChat openid. If none matches, the subquery is null, the
            // comparison fails, and the result is empty. The default address sorts first, then the
            // newest.
            sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(30)) AS id,name,a.st_mobtel,a.st_area,a.st_address,a.st_lable,a.param_default
FROM dbo.b_logistics AS a
WHERE a.vipuser_id = (SELECT TOP 1 id FROM dbo.vip_user AS a WHERE a.weixin_openid = @openid)
ORDER BY a.param_default DESC,a.cr_date DESC");

            return db.Query(sql.ToString(), new
            {
                openid = openid
            });
        }

        /// <summary>
        /// 新增联系人
        /// </summary>
        public void AddLogisticsInfo(DbBase db, object data)
        {
            // Columns and values come from the properties of data.
            db.Insert("dbo.b_logistics", data);
        }

        /// <summary>
        /// 修改联系人
        /// </summary>
        public void SaveLogisticsInfo(DbBase db, object data, object where)
        {
            // data supplies the new column values and where the match conditions.
            db.Update("dbo.b_logistics", data, where);
        }

        /// <summary>
        /// 删除联系人
        /// </summary>
        public void DeleteLogisticsInfo(DbBase db, string id)
        {
            // Removes the contact row whose id equals the given id.
            db.Delete("dbo.b_logistics", new { id = id });
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        public DbPageTable GetGoodsOrderInfo(DbBase db, DbPageTable pt, DbObject obj_vip, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            // Order states 1 to 4 map to the status texts. Orders with a null state (read as 0),
            // state 0 or state -99 are excluded. Any other state passes the filter but gets a null
            // states_text.
            sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(50)) AS id,a.code,a.cr_date,
       CASE WHEN ISNULL(a.states, 0) = 1 THEN '待付款' 
            WHEN ISNULL(a.states, 0) = 2 THEN '待发货' 
            WHEN ISNULL(a.states, 0) = 3 THEN '待收货' 
            WHEN ISNULL(a.states, 0) = 4 THEN '已完成' 
       END AS states_text,a.online_order,pay_date,
       comment,exp_number,take_address,take_area,take_name,take_mobtel,sure_date,
       CAST(a.islogistics AS INT) AS islogistics,CAST(a.isinstall AS INT) AS isinstall,CAST(a.istax AS INT) AS istax,
       ISNULL(a.rebate_rate, 0) AS rebate_rate,ISNULL(CAST(a.isout AS INT), 0) AS isout
FROM dbo.u_retail AS a
WHERE a.vipuser_id = @vipuser_id 
AND ISNULL(a.states, 0) <> 0 
AND ISNULL(a.states, 0) <> -99");
            // A cur value of "1" to "4" narrows the list to that one state. Any other or missing
            // value keeps all shown states.
            if (p.Get("cur").Value == "1") sql.AppendLine("AND a.states = 1");
            if (p.Get("cur").Value == "2") sql.AppendLine("AND a.states = 2");
            if (p.Get("cur").Value == "3") sql.AppendLine("AND a.states = 3");
            if (p.Get("cur").Value == "4") sql.AppendLine("AND a.states = 4");

            // PageExecTempTable must run before the second query, which reads the page of orders
            // from the table named by pt.MainTempTable.
            pt.Sql = sql.ToString();
            pt.PrimaryKey = "sure_date DESC,cr_date DESC,code";
            //条件部份的SQL
            db.PageExecTempTable(pt, new
            {
                vipuser_id = obj_vip.GetString("id")
            });

            StringBuilder sql_1 = new StringBuilder();
            sql_1.AppendLine(@"
IF OBJECT_ID('tempdb..#temp')<>0 DROP TABLE #temp
SELECT CAST(b.id AS VARCHAR(100)) AS id,MAX(b.code) AS code,
       MAX(b.states_text) AS states_text,MAX(b.cr_date) AS cr_date,
       MAX(ISNULL(b.online_order,'')) AS online_order,MAX(pay_date) AS pay_date,
       MAX(exp_number) AS exp_number,
       MAX(take_address) AS take_address,MAX(take_area) AS take_area,
       MAX(b.comment) AS comment,MAX(sure_date) AS sure_date,
       MAX(take_name) AS take_name,MAX(take_mobtel) AS take_mobtel,
       SUM(a.nums) AS znums,MAX(b.islogistics) AS islogistics,MAX(b.isinstall) AS isinstall,MAX(b.istax) AS istax,
       ROUND(SUM(a.nums * a.s_price)
	   + CASE WHEN MAX(b.islogistics) = 1 THEN SUM(a.nums * a.s_price) * " + logistics_rate + @" ELSE 0 END
	   + CASE WHEN MAX(b.isinstall) = 1 THEN SUM(a.nums * a.s_price) * " + install_rate + @" ELSE 0 END
	   + CASE WHEN MAX(b.istax) = 1 THEN SUM(a.nums * a.s_price) * " + tax_rate + string.Format(@" ELSE 0 END, 2) AS spsums,
       MAX(b.isout) AS isout,
       CAST(ISNULL(CAST(SUM(a.nums * a.s_price * ISNULL(b.rebate_rate, 0)) AS NUMERIC(18, 2)) / 100, 0) AS NUMERIC(18, 2)) AS rebate_sums
INTO #temp
FROM dbo.u_retailsub AS a
INNER JOIN {0} AS b ON a.code = b.id
GROUP BY b.id
ORDER BY sure_date DESC,cr_date DESC,code

SELECT * FROM #temp", pt.MainTempTable));
            // The ORDER BY inside SELECT INTO does not fix the row order of #temp. This final
            // sort, reusing PrimaryKey, sets the order of the returned rows.
            sql_1.AppendLine("ORDER BY " + pt.PrimaryKey);

            // pt.Data is replaced by the aggregated rows, and the same pt is returned.
            pt.Data = db.Query(sql_1.ToString(), null);
            return pt;
        }

        /// <summary>
        /// 订单列表加载图片
        /// </summary>
        public DbArray GetGoodsOrderImageInfo(DbBase db, string file_url, DbObject obj_vip)
        {
            StringBuilder sql = new StringBuilder();
            // Covers all of the customer's orders in any state. It returns one row per order id
            // and style, with one image and name chosen by MAX. image_url is file_url plus '/'
            // plus the stored path, so a null file_url gives a path starting with '/'.
            sql.AppendLine(@"
IF OBJECT_ID('tempdb..#temp') <> 0 DROP TABLE #temp
SELECT a.id
INTO #temp
FROM dbo.u_retail AS a
WHERE a.vipuser_id = @vipuser_id

SELECT a.code AS id,b.style_id,
       ISNULL(@file_url, '') + '/' + MAX(c.image_url) AS image_url,MAX(c.s_name) AS s_name
FROM dbo.u_retailsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN #temp AS d ON a.code = d.id
GROUP BY a.code,b.style_id");

            return db.Query(sql.ToString(), new
            {
                vipuser_id = obj_vip.GetString("id"),
                file_url = file_url ?? ""
            });
        }

        /// <summary>
        /// 订单详情
        /// </summary>
        public DbArray GetGoodsOrderSubInfo(DbBase db, string id)
        {
            StringBuilder sql = new StringBuilder();
            // Returns every line of one order with its style, color and size. Inner joins drop any
            // line whose clothing, style, color or size row is missing.
            sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(40)) AS id,
       CAST(c.id AS VARCHAR(40)) AS style_id,c.styleid,c.s_name,
       CAST(d.id AS VARCHAR(40)) AS color_id,d.colorid,d.color_name,
       CAST(e.id AS VARCHAR(40)) AS size_id,e.sizeid,e.size_name,
	   a.nums,a.s_price,c.image_url
FROM dbo.u_retailsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
WHERE a.code = @id");

            return db.Query(sql.ToString(), new
            {
                id = id
            });
        }
        #endregion

        #region 收藏
        /// <summary>
        /// 获取收藏
        /// </summary>
        public DbPageTable GetGoodsConllectInfo(DbBase db, DbPageTable pt, DbObject obj_vip)
        {
            StringBuilder sql = new StringBuilder();
            // Here only isVip equal to 0 omits vip_price; every other value includes it. The isVip
            // number is written into the SQL as a text column literal.
            if (obj_vip.GetInt32("isVip") == 0)
            {
                sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(100)) AS id,CAST(b.id AS VARCHAR(100)) AS style_id,b.styleid,b.s_name,
       b.x_price,b.isvideo,b.graphic,b.image_url,b.cr_date,b.comment,c.group_name,'" + obj_vip.GetInt32("isVip") + @"' AS isVip
FROM dbo.u_conllect AS a
INNER JOIN dbo.b_style AS b ON a.style_id = b.id
INNER JOIN b_looksub AS c ON b.st_type = c.id
WHERE b.states = 2 AND a.vipuser_id = @vipuser_id");
            }
            else
            {
                sql.AppendLine(@"
SELECT CAST(a.id AS VARCHAR(100)) AS id,CAST(b.id AS VARCHAR(100)) AS style_id,b.styleid,b.s_name,
       b.x_price,b.vip_price,b.isvideo,b.graphic,b.image_url,b.cr_date,b.comment,c.group_name,'" + obj_vip.GetInt32("isVip") + @"' AS isVip
FROM dbo.u_conllect AS a
INNER JOIN dbo.b_style AS b ON a.style_id = b.id
INNER JOIN b_looksub AS c ON b.st_type = c.id
WHERE b.states = 2 AND a.vipuser_id = @vipuser_id");
            }

            pt.Sql = sql.ToString();
            pt.PrimaryKey = "cr_date DESC,styleid";
            return db.PageQuery(pt, new
            {
                vipuser_id = obj_vip.GetString("id")
            });
        }

        /// <summary>
        /// 新增收藏
        /// </summary>
        public void AddGoodsConllectInfo(DbBase db, object data)
        {
            db.Insert("u_conllect", data);
        }

        /// <summary>
        /// 删除收藏
        /// </summary>
        public void DeleteGoodsConllectInfo(DbBase db, object id)
        {
            // Deletes all favorites named in a comma-separated id list. Spaces and single quotes
            // are stripped and both sides are wrapped in commas. For example, "12, 15" becomes
            // ",12,15," and matches ids 12 and 15 but not 1 or 125. A null id becomes "", which
            // matches nothing.
            db.Execute(@"DELETE FROM u_conllect
WHERE CHARINDEX(',' + CAST(id AS VARCHAR(100)) + ',', ',' + REPLACE(REPLACE(@id, ' ', ''), '''', '') + ',') > 0", new
            {
                id = id == null ? "" : id.ToString()
            });
        }
        #endregion

        #region PDF
        /// <summary>
        /// Returns the code and creation date of one order as a single row.
        /// </summary>
        public DbObject GetPDFOrderMain(DbBase db, string id)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"SELECT code,a.cr_date FROM dbo.u_retail AS a WHERE a.id = @id");

            return db.QueryItem(sql.ToString(), new
            {
                id = id
            });
        }
        #endregion

        public void DeleteGoodsCartInfo(DbBase db, string id)
        {
            // Uses the same comma-list matching on u_retailsub, removing the order lines whose ids
            // are listed. A null list deletes nothing.
            db.Execute(@"DELETE FROM u_retailsub
WHERE CHARINDEX(',' + CAST(id AS VARCHAR(100)) + ',', ',' + REPLACE(REPLACE(@id, ' ', ''), '''', '') + ',') > 0", new
            {
                id = id ?? ""
            });
        }
    }
}
