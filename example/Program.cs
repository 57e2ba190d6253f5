/*
 * Seeds a fresh DbBase database, built from schema.sql in the output folder, with one goods type
 * (id 10, code 1007, group Men) and two styles of that type with states 2. It then prints, through
 * DAOrder, the goods types and the first page of type 10's styles with their total count.
 */
using System;
using System.IO;
using Cloud.Public;
using Cloud.Public.Entity;
using GARLAVEX.WeiXin.DataAccess;

namespace GARLAVEX.WeiXin.DataAccess.Example
{
    public class Program
    {
        /// <summary>
        /// 建库，加入一个商品类型和两个在售款式，打印商品筛选和该类型商品的第一页
        /// </summary>
        public static void Main()
        {
            DbBase db = new DbBase();
            db.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")), null);
            db.Insert("b_looksub", new { id = 10, code = "1007", lookid = "L1", name = "Coats", group_name = "Men", showorder = 1 });
            db.Insert("b_style", new { id = 1, styleid = "S1", st_type = 10, s_name = "Wool coat", x_price = 199.00m, states = 2, showorder = 1, cr_date = "2026-01-01" });
            db.Insert("b_style", new { id = 2, styleid = "S2", st_type = 10, s_name = "Rain coat", x_price = 89.50m, states = 2, showorder = 1, cr_date = "2026-02-01" });

            DAOrder order = new DAOrder();
            // A null group lists the types of every group.
            foreach (DbObject type in order.GetGoodsTypeInfo(db, null))
            {
                Console.WriteLine("type " + type["id"] + ": " + type["name"] + " (" + type["group_name"] + ")");
            }

            CloudParamEntity p = new CloudParamEntity();
            p.Add("id", "10");
            DbObject user = new DbObject();
            user["id"] = 1;
            user["isVip"] = 0;
            // The id parameter 10 picks the type seeded above, and the user has isVip 0. One page
            // of size 10 holds both styles.
            DbPageTable pt = order.GetGoodsTypeSubInfo(db, new DbPageTable { PageIndex = 1, PageSize = 10 }, user, p);
            foreach (DbObject style in pt.Data)
            {
                Console.WriteLine("style " + style["styleid"] + ": " + style["s_name"] + ", " + style["x_price"]);
            }
            Console.WriteLine(pt.Total + " styles in all");
        }
    }
}
