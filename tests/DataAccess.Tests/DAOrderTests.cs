/*
 * Checks DAOrder's queries and writes against a small seeded shop in a fresh DbBase database. The
 * constructor loads schema.sql and seeds goods types, styles, colours, sizes, items, users,
 * orders, order lines and favourites. Each test may add rows of its own, calls one or more DAOrder
 * methods, and compares chosen columns through Values, which joins them as "a:b:c" strings. Add,
 * Param and User build the seed rows, request parameters and user rows that the calls take.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Xunit;

namespace GARLAVEX.WeiXin.DataAccess.Tests
{
    public class DAOrderTests
    {
        private readonly DAOrder order = new DAOrder();
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own in-memory database
        /// and seed rows, and one test's writes never reach another.
        /// </summary>
        private readonly DbBase db = new DbBase();

        /// <summary>
        /// 新库：运行 schema.sql，加入一个小商店
        /// </summary>
        public DAOrderTests()
        {
            db.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")), null);
            // Types 10 Coats/Men and 20 Skirts/Women share code 1007, while 30 carries 1008, which
            // keeps it out of the goods filter.
            Add("b_looksub", "id,code,lookid,name,group_name,showorder", 10, "1007", "L1", "Coats", "Men", 2, 20, "1007", "L2", "Skirts", "Women", 1, 30, "1008", "L3", "Other", "Men", 0);
            // S1, S2 and S4 have states 2 and appear in listings. S3, with states 1, is left out
            // of every listing the tests check.
            Add("b_style", "id,styleid,st_type,s_name,x_price,vip_price,states,showorder,cr_date,image_url",
                1, "S1", 10, "Wool coat", 100, 80, 2, 1, "2026-01-01", "s1.png",
                2, "S2", 20, "Rain coat", 50, 40, 2, 1, "2026-02-01", "s2.png",
                3, "S3", 10, "Old coat", 30, 20, 1, 0, "2026-03-01", "s3.png",
                4, "S4", 20, "Silk skirt", 70, 60, 2, 2, "2026-04-01", "s4.png");
            // Links S2 to type 10 as well, so type 10 lists S2 beside S1 although S2's st_type is
            // 20.
            Add("b_style_type", "style_id,type_id", 2, 10);
            Add("b_color", "id,colorid,color_name,showorder", 1, "C1", "Red", 2, 2, "C2", "Blue", 1, 3, "C3", "Green", 0);
            Add("b_size", "id,sizeid,size_name,showorder", 1, "M", "Medium", 2, 2, "L", "Large", 1, 3, "S", "Small", 0);
            Add("b_stylesubc", "style_id,color_id,states", 1, 1, 1, 1, 2, 1, 1, 3, 1);
            Add("b_stylesubs", "style_id,size_id,states", 1, 1, 1, 1, 2, 1, 1, 3, 1);
            // Item 1 is S1 Red Medium, item 2 is S1 Blue Large and item 3 is S2 Red Medium. No
            // item of S1 uses Green or Small.
            Add("b_clothing", "id,style_id,color_id,size_id", 1, 1, 1, 1, 2, 1, 2, 2, 3, 2, 1, 1);
            Add("vip_user", "id,weixin_openid", 100, "wx-a", 200, "wx-b");
            // R50 and R51 belong to user 100 (wx-a), R52 has states -99, and R53 belongs to user
            // 200. R50 and R53 have sure 1 and states 2.
            Add("u_retail", "id,code,vipuser_id,states,sure,islogistics,isinstall,istax,rebate_rate,cr_date,sure_date",
                50, "R50", 100, 2, 1, 1, 0, 1, 5, "2026-05-01", "2026-05-02",
                51, "R51", 100, 1, 0, 0, 1, 0, 0, "2026-06-01", null,
                52, "R52", 100, -99, 0, 0, 0, 0, 0, "2026-07-01", null,
                53, "R53", 200, 2, 1, 0, 0, 0, 0, "2026-05-01", "2026-05-03");
            // Here code holds the order id. R50 has 2 of item 1 at 100 and 1 of item 3 at 50, R51
            // has 1 of item 2 at 30, and R53 has 4 of item 1 at 100.
            Add("u_retailsub", "id,code,clothing_id,nums,s_price", 1, 50, 1, 2, 100, 2, 50, 3, 1, 50, 3, 51, 2, 1, 30, 4, 53, 1, 4, 100);
            // User 100 has S1, S2 and S3 as favourites; user 200 has S1.
            Add("u_conllect", "id,style_id,vipuser_id", 1, 1, 100, 2, 2, 100, 3, 3, 100, 4, 1, 200);
        }

        [Fact]
        public void HomeImagesComeByShoworderWithTheirStyleType()
        {
            Add("b_home_image", "id,image_url,styleid,showorder", 1, "h1.png", "S1", 2, 2, "h2.png", "NONE", 1);
            // h2 comes first with its lower showorder. Its styleid NONE matches no style, yet the
            // row is kept with empty type columns, since Values prints null as empty.
            Assert.Equal(new[] { "h2.png::", "h1.png:10:Coats" }, Values(order.GetHomeImageUrl(db, null), "image_url,st_type_id,st_type_name"));
        }

        [Fact]
        public void HomeLinksOfOneCodeComeByShoworderThenIsvideo()
        {
            Add("b_home_link", "id,code,istext,isvideo,showorder", 1, "A", null, 1, 1, 2, "A", 1, 0, 1, 3, "A", 0, null, 0, 4, "B", 1, 0, 0);
            // Only code A rows come back. Showorder 0 puts id 3 first; within showorder 1, id 2
            // with isvideo 0 precedes id 1 with isvideo 1. Id 1's null istext is expected as 0.
            Assert.Equal(new[] { "3:0", "2:1", "1:0" }, Values(order.GetHomeImageUrlLink(db, "A"), "id,istext"));
        }

        [Fact]
        public void GoodsFilterListsCode1007ByShoworderNarrowedByGroup()
        {
            // Other is left out by its code 1008, and Skirts (showorder 1) comes before Coats
            // (showorder 2).
            Assert.Equal(new[] { "Skirts", "Coats" }, Values(order.GetGoodsTypeInfo(db, null), "name"));
            Assert.Equal(new[] { "Coats" }, Values(order.GetGoodsTypeInfo(db, "Men"), "name"));
        }

        [Fact]
        public void GoodsSearchFindsStylesOnSaleByNameAndBlankFindsNone()
        {
            DbPageTable pt = order.GetGoodsSearchInfo(db, new DbPageTable(), Param("search", "coat"));
            // Old coat also matches but has states 1. Rain coat takes its type name and group from
            // its st_type 20, not from its b_style_type link to 10.
            Assert.Equal(new[] { "Wool coat:Coats:Men", "Rain coat:Skirts:Women" }, Values(pt.Data, "s_name,st_type_name,group_name"));
            // A search of only a space gives no rows rather than every style.
            Assert.Empty(order.GetGoodsSearchInfo(db, new DbPageTable(), Param("search", " ")).Data);
        }

        [Fact]
        public void GoodsOfATypeArePagedWithVipPriceForVipOnly()
        {
            // Type 10 lists S2 before S1, so page 2 of size 1 skips one row and takes S1, while
            // Total still counts both.
            DbPageTable pt = order.GetGoodsTypeSubInfo(db, new DbPageTable { PageIndex = 2, PageSize = 1 }, User(100, 0), Param("id", "10"));
            Assert.Equal(2, pt.Total);
            Assert.Equal(new[] { "S1" }, Values(pt.Data, "styleid"));
            // A non-VIP row has no vip_price column at all. Values would throw on the missing key,
            // so the test checks with ContainsKey instead.
            Assert.False(pt.Data[0].ContainsKey("vip_price"));
            pt = order.GetGoodsTypeSubInfo(db, new DbPageTable(), User(100, 1), Param("id", "10"));
            // With isVip 1 the same rows carry vip_price: 40 for S2 and 80 for S1.
            Assert.Equal(new[] { "S2:40", "S1:80" }, Values(pt.Data, "styleid,vip_price"));
            pt = order.GetGoodsTypeSubInfo(db, new DbPageTable(), User(100, 0), Param("id", "10", "search", "wool"));
            Assert.Equal(new[] { "S1" }, Values(pt.Data, "styleid"));
        }

        [Fact]
        public void StyleDetailCountsSalesOfConfirmedOrders()
        {
            // 6 is 2 of item 1 in R50 plus 4 in R53, which belongs to user 200, so sales of other
            // users count too. R51's 1 of item 2 is not counted; R51 has sure 0 and states 1.
            Assert.Equal(new[] { "Wool coat:6" }, Values(new DbArray { order.GetGoodsSubInfo(db, User(100, 0), Param("id", "1")) }, "s_name,retail_nums"));
            // S4 has no order lines, and its count comes out as 0 rather than null.
            Assert.Equal(new[] { "Silk skirt:0" }, Values(new DbArray { order.GetGoodsSubInfo(db, User(100, 0), Param("id", "4")) }, "s_name,retail_nums"));
        }

        [Fact]
        public void StyleColoursAreThoseWithItems()
        {
            // Green is in b_stylesubc for S1, but no item uses it, so it drops out. Blue
            // (showorder 1) precedes Red (showorder 2).
            Assert.Equal(new[] { "Blue", "Red" }, Values(order.GetGoodsColorSubInfo(db, Param("id", "1")), "color_name"));
        }

        [Fact]
        public void StyleSizesAreThoseWithItems()
        {
            // Small is left out the same way, and Large (showorder 1) precedes Medium (showorder
            // 2).
            Assert.Equal(new[] { "Large", "Medium" }, Values(order.GetGoodsSizeSubInfo(db, Param("id", "1")), "size_name"));
        }

        [Fact]
        public void StyleImagesAreTheNonEmptyOnesNewestFirst()
        {
            Add("b_styleimage", "id,style_id,image_url,cr_date", 1, 1, "a.png", "2026-01-01", 2, 1, "b.png", "2026-02-01", 3, 1, "", "2026-03-01", 4, 2, "c.png", "2026-03-01");
            // The row with an empty url and S2's c.png are both left out. b.png, the newer,
            // precedes a.png.
            Assert.Equal(new[] { "b.png", "a.png" }, Values(order.GetGoodsImageSubInfo(db, Param("id", "1")), "image_url"));
        }

        [Fact]
        public void PairedStylesAreThoseOnSaleNewestFirst()
        {
            Add("b_stylepair", "style_id,pair_id", 1, 2, 1, 3, 1, 4);
            // S3 is paired too but has states 1. S4, the newer style, comes before S2.
            Assert.Equal(new[] { "S4", "S2" }, Values(order.GetGoodsTypeAssortInfo(db, Param("id", "1")), "styleid"));
        }

        [Fact]
        public void DeliveryContactsAreListedAddedSavedAndDeleted()
        {
            DbObject contact = new DbObject();
            contact["id"] = 2;
            contact["vipuser_id"] = 100;
            contact["name"] = "Wang";
            contact["param_default"] = 1;
            // Contacts go in both as an anonymous object and as a DbObject, the two shapes DbBase
            // reads. Zhao belongs to user 200, so wx-a never sees it.
            order.AddLogisticsInfo(db, new { id = 1, vipuser_id = 100, name = "Li", param_default = 0 });
            order.AddLogisticsInfo(db, contact);
            order.AddLogisticsInfo(db, new { id = 3, vipuser_id = 200, name = "Zhao", param_default = 1 });
            // wx-a resolves to user 100 through vip_user. Wang, with param_default 1, comes before
            // Li, with 0.
            Assert.Equal(new[] { "Wang", "Li" }, Values(order.GetLogisticsInfo(db, "wx-a"), "name"));
            // The id is given as the string "1" and still matches row 1. Only name and st_mobtel
            // change.
            order.SaveLogisticsInfo(db, new { name = "Liu", st_mobtel = "139" }, new { id = "1" });
            order.DeleteLogisticsInfo(db, "2");
            Assert.Equal(new[] { "1:Liu:139" }, Values(order.GetLogisticsInfo(db, "wx-a"), "id,name,st_mobtel"));
        }

        [Fact]
        public void OrdersOfTheUserCarryPiecesAmountAndRebate()
        {
            DbPageTable pt = order.GetGoodsOrderInfo(db, new DbPageTable(), User(100, 0), Param());
            Assert.Equal(2, pt.Total);
            // R52 (states -99) and R53 (user 200) are left out. For R50, znums is 2 + 1 = 3, and
            // rebate_sums is 5% of 2 × 100 + 1 × 50 = 250, giving 12.5. states_text has one text
            // for states 2 and another for states 1.
            Assert.Equal(new[] { "R50:待发货:3:295:12.5", "R51:待付款:1:31.8:0" }, Values(pt.Data, "code,states_text,znums,spsums,rebate_sums"));
            pt = order.GetGoodsOrderInfo(db, new DbPageTable(), User(100, 0), Param("cur", "1"));
            // cur 1 keeps only R51, the user's order with states 1 and sure 0.
            Assert.Equal(new[] { "R51" }, Values(pt.Data, "code"));
        }

        [Fact]
        public void OrderPicturesShowEachStyleOfEachOrderOnce()
        {
            DbArray rows = order.GetGoodsOrderImageInfo(db, "img", User(100, 0));
            // The prefix img is joined to each style's image with "/". R51's item 2 belongs to S1,
            // so R51 shows s1.png. Rows are sorted ordinally because their order is not asserted.
            Assert.Equal(new[] { "50:img/s1.png", "50:img/s2.png", "51:img/s1.png" }, Values(rows, "id,image_url").OrderBy(row => row, StringComparer.Ordinal));
        }

        [Fact]
        public void OrderLinesCarryStyleColourSizeAndPrice()
        {
            DbArray rows = order.GetGoodsOrderSubInfo(db, "50");
            // Items 1 and 3 are both Red Medium, of S1 and S2. The rows are sorted because their
            // order is not asserted.
            Assert.Equal(new[] { "S1:Red:Medium:2:100", "S2:Red:Medium:1:50" }, Values(rows, "styleid,color_name,size_name,nums,s_price").OrderBy(row => row, StringComparer.Ordinal));
        }

        [Fact]
        public void FavouritesAreListedAddedAndDeleted()
        {
            DbPageTable pt = order.GetGoodsConllectInfo(db, new DbPageTable(), User(100, 0));
            // S3 is left out by its states 1. Rows for a non-VIP user carry isVip 0 and no
            // vip_price.
            Assert.Equal(new[] { "S2:Women:0", "S1:Men:0" }, Values(pt.Data, "styleid,group_name,isVip"));
            Assert.False(pt.Data[0].ContainsKey("vip_price"));
            order.AddGoodsConllectInfo(db, new { id = 5, style_id = 4, vipuser_id = 100 });
            // The id list may mix bare and quoted ids. Favourites 1 and 2 go, leaving user 100
            // with S3, which stays hidden, and the new S4.
            order.DeleteGoodsConllectInfo(db, "1, '2'");
            Assert.Equal(new[] { "S4:60:1" }, Values(order.GetGoodsConllectInfo(db, new DbPageTable(), User(100, 1)).Data, "styleid,vip_price,isVip"));
            // User 200's favourite 4 on S1 is untouched by deleting ids 1 and 2.
            Assert.Equal(new[] { "S1" }, Values(order.GetGoodsConllectInfo(db, new DbPageTable(), User(200, 0)).Data, "styleid"));
        }

        [Fact]
        public void PdfOrderHeaderHasCodeAndDate()
        {
            Assert.Equal(new[] { "R50:2026-05-01" }, Values(new DbArray { order.GetPDFOrderMain(db, "50") }, "code,cr_date"));
        }

        [Fact]
        public void CartLinesInTheListAreDeleted()
        {
            order.DeleteGoodsCartInfo(db, "1, '3'");
            Assert.Equal(new[] { "2" }, Values(order.GetGoodsOrderSubInfo(db, "50"), "id"));
            Assert.Empty(order.GetGoodsOrderSubInfo(db, "51"));
            Assert.Equal(new[] { "4" }, Values(order.GetGoodsOrderSubInfo(db, "53"), "id"));
        }

        /// <summary>
        /// 按列名加入多行：values 依次填满各列
        /// </summary>
        private void Add(string table, string columns, params object[] values)
        {
            // Values fill the columns in turn, and a row is inserted each time the last column is
            // filled; 3 columns and 9 values give 3 rows. Values left over after the last full row
            // are never inserted. The one DbObject can be reused because Insert copies its fields
            // at once.
            string[] names = columns.Split(',');
            DbObject row = new DbObject();
            for (int i = 0; i < values.Length; i++)
            {
                row[names[i % names.Length]] = values[i];
                if ((i + 1) % names.Length == 0)
                {
                    db.Insert(table, row);
                }
            }
        }

        /// <summary>
        /// Names and values alternate, so an odd count throws at pairs[i + 1]. A repeated name
        /// keeps its last value.
        /// </summary>
        private static CloudParamEntity Param(params string[] pairs)
        {
            CloudParamEntity p = new CloudParamEntity();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                p.Add(pairs[i], pairs[i + 1]);
            }
            return p;
        }

        /// <summary>
        /// The id matches vipuser_id in the seed rows, and isVip 1 brings vip_price into style
        /// rows.
        /// </summary>
        private static DbObject User(int id, int isVip)
        {
            DbObject user = new DbObject();
            user["id"] = id;
            user["isVip"] = isVip;
            return user;
        }

        /// <summary>
        /// 每行所列各列的值，以 ":" 相连
        /// </summary>
        private static string[] Values(DbArray rows, string columns)
        {
            // InvariantCulture prints decimals with a point, as in 12.5 or 31.8. A null column
            // gives an empty string, and a column missing from a row throws KeyNotFoundException.
            return rows.Select(row => string.Join(":", columns.Split(',').Select(name => Convert.ToString(row[name], CultureInfo.InvariantCulture)))).ToArray();
        }
    }
}
