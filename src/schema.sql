-- The tables that DAOrder reads and writes, with the columns that it names.
CREATE TABLE dbo.b_home_image (
    id BIGINT NOT NULL PRIMARY KEY,
    image_url NVARCHAR(200),
    type_name NVARCHAR(50),
    st_text NVARCHAR(200),
    islogo BIT,
    autoplay BIT,
    interval INT,
    duration INT,
    isjump BIT,
    styleid NVARCHAR(50),
    showorder INT
)
CREATE TABLE dbo.b_home_link (
    id BIGINT NOT NULL PRIMARY KEY,
    code NVARCHAR(50),
    istext BIT,
    link_url NVARCHAR(200),
    isvideo BIT,
    link_text NVARCHAR(200),
    isbold BIT,
    iscenter BIT,
    col_number INT,
    showorder INT,
    margin_top INT,
    margin_bottom INT,
    styleid NVARCHAR(50)
)
CREATE TABLE dbo.b_looksub (
    id BIGINT NOT NULL PRIMARY KEY,
    code NVARCHAR(50),
    lookid NVARCHAR(50),
    name NVARCHAR(100),
    group_name NVARCHAR(100),
    image_url NVARCHAR(200),
    showorder INT
)
CREATE TABLE dbo.b_style (
    id BIGINT NOT NULL PRIMARY KEY,
    styleid NVARCHAR(50),
    st_type BIGINT,
    s_name NVARCHAR(100),
    x_price NUMERIC(18, 2),
    vip_price NUMERIC(18, 2),
    isvideo BIT,
    graphic NVARCHAR(2000),
    image_url NVARCHAR(200),
    comment NVARCHAR(500),
    sell_day INT,
    states INT,
    showorder INT,
    cr_date DATETIME
)
CREATE TABLE dbo.b_style_type (
    style_id BIGINT NOT NULL,
    type_id BIGINT NOT NULL
)
CREATE TABLE dbo.b_stylesubc (
    style_id BIGINT NOT NULL,
    color_id BIGINT NOT NULL,
    states INT,
    image_url NVARCHAR(200)
)
CREATE TABLE dbo.b_stylesubs (
    style_id BIGINT NOT NULL,
    size_id BIGINT NOT NULL,
    states INT
)
CREATE TABLE dbo.b_styleimage (
    id BIGINT NOT NULL PRIMARY KEY,
    style_id BIGINT NOT NULL,
    image_url NVARCHAR(200),
    cr_date DATETIME
)
CREATE TABLE dbo.b_stylepair (
    style_id BIGINT NOT NULL,
    pair_id BIGINT NOT NULL
)
CREATE TABLE dbo.b_color (
    id BIGINT NOT NULL PRIMARY KEY,
    colorid NVARCHAR(50),
    color_name NVARCHAR(50),
    showorder INT
)
CREATE TABLE dbo.b_size (
    id BIGINT NOT NULL PRIMARY KEY,
    sizeid NVARCHAR(50),
    size_name NVARCHAR(50),
    showorder INT
)
CREATE TABLE dbo.b_clothing (
    id BIGINT NOT NULL PRIMARY KEY,
    style_id BIGINT NOT NULL,
    color_id BIGINT NOT NULL,
    size_id BIGINT NOT NULL
)
CREATE TABLE dbo.b_logistics (
    id BIGINT NOT NULL PRIMARY KEY,
    vipuser_id BIGINT NOT NULL,
    name NVARCHAR(50),
    st_mobtel NVARCHAR(50),
    st_area NVARCHAR(200),
    st_address NVARCHAR(200),
    st_lable NVARCHAR(50),
    param_default BIT,
    cr_date DATETIME
)
CREATE TABLE dbo.vip_user (
    id BIGINT NOT NULL PRIMARY KEY,
    weixin_openid NVARCHAR(100)
)
CREATE TABLE dbo.u_retail (
    id BIGINT NOT NULL PRIMARY KEY,
    code NVARCHAR(50),
    vipuser_id BIGINT,
    states INT,
    sure INT,
    cr_date DATETIME,
    sure_date DATETIME,
    pay_date DATETIME,
    online_order NVARCHAR(50),
    comment NVARCHAR(500),
    exp_number NVARCHAR(50),
    take_name NVARCHAR(50),
    take_mobtel NVARCHAR(50),
    take_area NVARCHAR(200),
    take_address NVARCHAR(200),
    islogistics BIT,
    isinstall BIT,
    istax BIT,
    isout BIT,
    rebate_rate NUMERIC(18, 2)
)
CREATE TABLE dbo.u_retailsub (
    id BIGINT NOT NULL PRIMARY KEY,
    code BIGINT NOT NULL,
    clothing_id BIGINT NOT NULL,
    nums INT,
    s_price NUMERIC(18, 2)
)
CREATE TABLE dbo.u_conllect (
    id BIGINT NOT NULL PRIMARY KEY,
    style_id BIGINT NOT NULL,
    vipuser_id BIGINT NOT NULL
)
