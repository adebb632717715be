-- 餐厅 POS 数据库结构（可重复执行：先删表再建）
DROP TABLE IF EXISTS operator, permission, device, data_version, table_type, dinner_table, material_series,
  dish, suit, pay_config, tea_fee, public_behavior, shibie, paihao_type, member, voucher, discount_project,
  bill, cybr_u_tmp_orderdish, cybr_u_orderdish_memo, payment, pay_cache, dish_warn, queuing, print_task;
DROP SEQUENCE IF EXISTS billno_seq, payno_seq;
CREATE SEQUENCE billno_seq;
CREATE SEQUENCE payno_seq;

CREATE TABLE operator (operid varchar(20) PRIMARY KEY, opername varchar(50), pwd varchar(50), discount_limit numeric(5,2) DEFAULT 100);
CREATE TABLE permission (operid varchar(20), permno varchar(20), permname varchar(50));
CREATE TABLE device (deviceid varchar(100) PRIMARY KEY, devicename varchar(100), registdate timestamp);
CREATE TABLE data_version (version varchar(20));
CREATE TABLE table_type (typeno varchar(10) PRIMARY KEY, typename varchar(50));
CREATE TABLE dinner_table (tableno varchar(20) PRIMARY KEY, tablename varchar(50), typeno varchar(10), state char(1) DEFAULT '0', billno varchar(20));
CREATE TABLE material_series (seriesno varchar(10) PRIMARY KEY, seriesname varchar(50));
CREATE TABLE dish (dishno varchar(20), spec varchar(20) DEFAULT '', dishname varchar(50), seriesno varchar(10), price numeric(12,2),
  suitflag char(1) DEFAULT 'N', soldout char(1) DEFAULT 'N', PRIMARY KEY (dishno, spec));
CREATE TABLE suit (suitno varchar(20), dishno varchar(20), spec varchar(20), num numeric(12,2));
CREATE TABLE pay_config (payway varchar(20) PRIMARY KEY, payname varchar(50));
CREATE TABLE tea_fee (typeno varchar(10) PRIMARY KEY, price numeric(12,2));
CREATE TABLE public_behavior (behaviorno varchar(10) PRIMARY KEY, behaviorname varchar(50), addprice numeric(12,2), qtyflag char(1));
CREATE TABLE shibie (shibieno varchar(10) PRIMARY KEY, shibiename varchar(50));
CREATE TABLE paihao_type (typeno varchar(10) PRIMARY KEY, typename varchar(50), minnum int, maxnum int);
CREATE TABLE member (memberno varchar(20) PRIMARY KEY, membername varchar(50), phone varchar(20), balance numeric(12,2), points numeric(12,2),
  discount numeric(5,2) DEFAULT 100, istempmember char(1) DEFAULT '0');
CREATE TABLE voucher (ticketno varchar(20) PRIMARY KEY, amount numeric(12,2), mincost numeric(12,2) DEFAULT 0, used char(1) DEFAULT 'N');
CREATE TABLE discount_project (projectno varchar(10) PRIMARY KEY, projectname varchar(50), discount numeric(5,2), seriesno varchar(10));
CREATE TABLE bill (billno varchar(20) PRIMARY KEY, tableno varchar(20), state char(1), personnum int, remark varchar(200), operid varchar(20),
  opendate timestamp, memberno varchar(20), discount numeric(5,2) DEFAULT 100, reason varchar(200), payno varchar(20), paydate timestamp);
CREATE TABLE cybr_u_tmp_orderdish (id int, billno varchar(20), tableno varchar(20), dishno varchar(20), spec varchar(20), ordishno varchar(20),
  ordishspec varchar(20), num numeric(12,2), price numeric(12,2), price_org numeric(12,2), amt_change numeric(12,2), amt_add numeric(12,2),
  change_dish varchar(50), suitflag char(1), suitno varchar(20), special char(1), seatflag char(1), dishflag char(1), weigh char(1),
  operdate timestamp, discount numeric(5,2), hangup char(1), memo varchar(200), vch_print_memo varchar(500), uid varchar(50),
  presentflag char(1) DEFAULT 'N', presentmemo varchar(200), returnnum numeric(12,2) DEFAULT 0, returnreason varchar(200), urge int DEFAULT 0,
  PRIMARY KEY (billno, id));
CREATE TABLE cybr_u_orderdish_memo (id int, billno varchar(20), tableno varchar(20), int_pm_id int, type varchar(2), no varchar(20),
  print_memo varchar(200), num numeric(12,2), price numeric(12,2), qtyflag char(1), hand char(1), weigh char(1));
CREATE TABLE payment (payno varchar(20), billno varchar(20), payway varchar(20), amount numeric(12,2), memo varchar(200), operid varchar(20), paydate timestamp);
CREATE TABLE pay_cache (payno varchar(20) PRIMARY KEY, billno varchar(20), tableno varchar(20), content text, cachedate timestamp);
CREATE TABLE dish_warn (dishno varchar(20), spec varchar(20), begindate date, enddate date, num_warn int, num_warn_inform int, operid varchar(20),
  PRIMARY KEY (dishno, spec));
CREATE TABLE queuing (cellno varchar(10) PRIMARY KEY, typeno varchar(10), phone varchar(20), memberno varchar(20), personnum int,
  state char(1) DEFAULT '0', takedate timestamp, tableno varchar(20));
CREATE TABLE print_task (id serial PRIMARY KEY, content text, image text, createdate timestamp);
