-- 替身：示例餐厅的 POS 数据（代替真实餐厅的数据库内容）
INSERT INTO operator VALUES ('0001', '张经理', '123', 80), ('0002', '李收银', '456', 100);
INSERT INTO permission VALUES ('0001', '01', '开台'), ('0001', '02', '折扣'), ('0002', '01', '开台');
INSERT INTO data_version VALUES ('1');
INSERT INTO table_type VALUES ('A', '小桌'), ('B', '大桌');
INSERT INTO dinner_table (tableno, tablename, typeno) VALUES ('A01', 'A01', 'A'), ('A02', 'A02', 'A'), ('A03', 'A03', 'A'), ('A04', 'A04', 'A'),
  ('B01', 'B01', 'B'), ('B02', 'B02', 'B');
INSERT INTO material_series VALUES ('01', '热菜'), ('02', '酒水');
INSERT INTO dish (dishno, dishname, seriesno, price, suitflag) VALUES ('D001', '宫保鸡丁', '01', 28, 'N'), ('D002', '鱼香肉丝', '01', 26, 'N'),
  ('D003', '米饭', '01', 2, 'N'), ('D004', '可乐', '02', 5, 'N'), ('T001', '双人套餐', '01', 58, 'Y');
INSERT INTO suit VALUES ('T001', 'D001', '', 1), ('T001', 'D003', '', 2);
INSERT INTO pay_config VALUES ('CASH', '现金'), ('WX', '微信'), ('MEMBER', '会员卡');
INSERT INTO tea_fee VALUES ('A', 2), ('B', 3);
INSERT INTO public_behavior VALUES ('B01', '加辣', 0, 'N'), ('B02', '大份', 5, 'B');
INSERT INTO shibie VALUES ('01', '堂食');
INSERT INTO paihao_type VALUES ('A', '小桌', 1, 4), ('B', '大桌', 5, 10);
INSERT INTO member VALUES ('M001', '张三', '13800000001', 500, 1000, 90, '0'), ('M002', '临时会员', '13800000002', 0, 0, 100, '1');
INSERT INTO voucher VALUES ('V001', 50, 100, 'N'), ('V002', 30, 0, 'Y');
INSERT INTO discount_project VALUES ('P01', '酒水八折', 80, '02'), ('P02', '九折', 90, NULL);
