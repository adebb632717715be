/*
 * Shared base for the database-backed services. Run opens a DbHelper, hands it to the work
 * delegate, commits only when the returned result succeeds, and turns any exception into a logged
 * failure. Inside that transaction the helpers read and change the bill, dinner_table,
 * cybr_u_tmp_orderdish, payment and member tables. Table state '0' is free and '1' holds an open
 * bill; bill state 'O' is open and 'P' paid. Lines and Summary price each line with LineAmount,
 * then apply the bill and member discounts as percentages.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// 业务服务公共部分：结果、账单、餐台、会员
    /// </summary>
    public abstract class BusinessService
    {
        protected static APIResult Ok(object data = null)
        {
            return new APIResult { State = true, Data = data };
        }

        protected static APIResult Fail(string msg)
        {
            return new APIResult { State = false, Msg = msg };
        }

        /// <summary>
        /// 在一个事务里执行，成功才提交；异常记日志并返回失败
        /// </summary>
        protected static APIResult Run(string name, Func<DbHelper, APIResult> work)
        {
            // Exceptions from opening the connection, from the work or from the commit all land in
            // the catch, so callers get a failed APIResult naming the step instead of an
            // exception.
            try
            {
                using (DbHelper db = new DbHelper())
                {
                    APIResult result = work(db);
                    // A Fail result is never committed: the DbHelper is disposed with its
                    // transaction still open, so PostgreSQL discards every change the work made
                    // before it decided to fail.
                    if (result.State) db.Commit();
                    return result;
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Info(name + "失败", ex);
                return Fail(name + "失败");
            }
        }

        /// <summary>
        /// 新单号：前缀 + yyyyMMdd + 序列的4位
        /// </summary>
        protected static string NewNo(DbHelper db, string prefix, string sequence)
        {
            // nextval advances the sequence even if this transaction later rolls back, so numbers
            // can be skipped.
            long next = (long)db.Scalar("SELECT nextval(@p0::regclass)", sequence);
            // Only the last four digits of the sequence value are kept after the eight-digit date:
            // 123456 gives 3456 and 7 gives 0007.
            return prefix + DateTime.Now.ToString("yyyyMMdd") + (next % 10000).ToString("0000");
        }

        /// <summary>
        /// 餐台的未结账单号，未开台为 null
        /// </summary>
        protected static string TableBill(DbHelper db, string tableno)
        {
            // Returns a bill only while the table is open (state '1'); a missing table and a free
            // table both give null.
            return (string)db.Scalar("SELECT billno FROM dinner_table WHERE tableno=@p0 AND state='1'", tableno);
        }

        /// <summary>
        /// 未结账单：按单号，否则按餐台；没有为 null
        /// </summary>
        protected static string OpenBill(DbHelper db, string billno, string tableno)
        {
            // A null billno is sent as '', which NULLIF turns into SQL NULL, so COALESCE falls
            // back to the table's open bill. Either way the bill must still be in state 'O', or
            // the result is null.
            return (string)db.Scalar("SELECT billno FROM bill WHERE state='O' AND billno=COALESCE(NULLIF(@p0,''), "
                + "(SELECT billno FROM dinner_table WHERE tableno=@p1 AND state='1'))", billno ?? "", tableno);
        }

        /// <summary>
        /// Frees the table without condition: state back to '0' and no bill, leaving the bill row
        /// itself untouched.
        /// </summary>
        protected static void FreeTable(DbHelper db, string tableno)
        {
            db.Execute("UPDATE dinner_table SET state='0', billno=NULL WHERE tableno=@p0", tableno);
        }

        /// <summary>
        /// 开台：餐台须存在且空闲；单号为空取新单号；已有的未结账单（预订单）接管，否则新建
        /// </summary>
        protected static APIResult OpenTableBill(DbHelper db, string billno, string tableno, int personnum, string remark, string operid)
        {
            // A null state means no such table row, which is checked before the state value.
            string state = (string)db.Scalar("SELECT state FROM dinner_table WHERE tableno=@p0", tableno);
            if (state == null) return Fail("餐台不存在");
            if (state != "0") return Fail("餐台已开台");
            // An empty billno takes a new number from billno_seq with no prefix. A given billno is
            // kept, so a bill created beforehand can be opened on this table.
            if (string.IsNullOrEmpty(billno)) billno = NewNo(db, "", "billno_seq");
            // The upsert inserts a new open bill. If the number already exists, it rewrites that
            // bill only while it is still in state 'O'. A closed bill hits the conflict but fails
            // the WHERE, so no row changes and n is 0.
            int n = db.Execute("INSERT INTO bill (billno, tableno, state, personnum, remark, operid, opendate) VALUES (@p0, @p1, 'O', @p2, @p3, @p4, now()) "
                + "ON CONFLICT (billno) DO UPDATE SET tableno=@p1, personnum=@p2, remark=@p3, operid=@p4, opendate=now() WHERE bill.state='O'",
                billno, tableno, personnum, remark, operid);
            if (n == 0) return Fail("账单已结");
            // The table is marked open only after the bill row was written, so a rejected bill
            // leaves the table free.
            db.Execute("UPDATE dinner_table SET state='1', billno=@p0 WHERE tableno=@p1", billno, tableno);
            return Ok(billno);
        }

        /// <summary>
        /// 结账：账单已付，餐台空出
        /// </summary>
        protected static void CheckOut(DbHelper db, string billno, string payno)
        {
            // Both statements run in one command inside the caller's transaction. The second frees
            // whichever table still points at the bill, so after a table change it is the current
            // table that is freed.
            db.Execute("UPDATE bill SET state='P', payno=@p1, paydate=now() WHERE billno=@p0; "
                + "UPDATE dinner_table SET state='0', billno=NULL WHERE billno=@p0", billno, payno);
        }

        /// <summary>
        /// 账单的下一个明细序号
        /// </summary>
        protected static int NextLineId(DbHelper db, string billno)
        {
            // A bill with no lines starts at 1; otherwise the result is one past the highest id,
            // so ids 1, 2 and 5 give 6.
            return (int)db.Scalar("SELECT COALESCE(MAX(id), 0) + 1 FROM cybr_u_tmp_orderdish WHERE billno=@p0", billno);
        }

        /// <summary>
        /// 明细金额：赠送为 0，否则 (单价*数量+加价)*折扣/100
        /// </summary>
        protected static decimal LineAmount(decimal price, decimal num, decimal amt_add, decimal discount, string presentflag)
        {
            // discount is a percentage, applied after amt_add is added. Price 20, num 3, amt_add 5
            // and discount 90 give (60 + 5) * 90 / 100 = 58.5, and presentflag 'Y' gives 0
            // whatever the numbers.
            return presentflag == "Y" ? 0 : (price * num + amt_add) * discount / 100;
        }

        /// <summary>
        /// 账单明细，condition 为追加条件
        /// </summary>
        protected static List<Dictionary<string, object>> Lines(DbHelper db, string billno, string condition = "")
        {
            // condition is appended right after the billno filter, so it must start with AND and
            // use the o alias, as in " AND o.hangup='Y'". The LEFT JOIN keeps lines whose dish row
            // is missing, with dishname null.
            List<Dictionary<string, object>> lines = db.Query("SELECT o.id, o.dishno, o.spec, d.dishname, o.num, o.price, o.amt_add, o.discount, o.presentflag, o.hangup, "
                + "o.urge, o.vch_print_memo FROM cybr_u_tmp_orderdish o LEFT JOIN dish d ON d.dishno=o.dishno AND d.spec=o.spec "
                + "WHERE o.billno=@p0" + condition + " ORDER BY o.id", billno);
            foreach (Dictionary<string, object> line in lines)
            {
                // The casts expect price, num, amt_add and discount as non-NULL numerics and
                // presentflag as text. Each row gets its priced amount under the extra key amount.
                line["amount"] = LineAmount((decimal)line["price"], (decimal)line["num"], (decimal)line["amt_add"], (decimal)line["discount"], (string)line["presentflag"]);
            }
            return lines;
        }

        /// <summary>
        /// 账单汇总：明细、合计（整单折扣、会员折扣）、已付、应付；账单不存在为 null
        /// </summary>
        protected static Dictionary<string, object> Summary(DbHelper db, string billno, decimal memberDiscount = 100)
        {
            Dictionary<string, object> bill = db.Row("SELECT billno, tableno, personnum, state, discount FROM bill WHERE billno=@p0", billno);
            if (bill == null) return null;
            List<Dictionary<string, object>> dishes = Lines(db, billno);
            // Bill and member discounts multiply: a line sum of 58.5 with bill discount 100 and
            // member discount 90 gives 58.5 * 100 / 100 * 90 / 100 = 52.65. Rounding to two places
            // happens once, on the final total.
            decimal total = Math.Round(dishes.Sum(d => (decimal)d["amount"]) * (decimal)bill["discount"] / 100 * memberDiscount / 100, 2);
            decimal paid = (decimal)db.Scalar("SELECT COALESCE(SUM(amount), 0) FROM payment WHERE billno=@p0", billno);
            bill["dishes"] = dishes;
            bill["total"] = total;
            bill["paid"] = paid;
            // due is the total less all payments recorded for the bill, and it goes negative when
            // payments exceed the total.
            bill["due"] = total - paid;
            return bill;
        }

        /// <summary>
        /// 会员查询，列名同 MemberInfo
        /// </summary>
        protected const string MemberSql = "SELECT memberno AS \"MemberNo\", membername AS \"MemberName\", phone AS \"Phone\", balance AS \"Balance\", "
            + "points AS \"Points\", discount AS \"Discount\", istempmember AS \"IsTempMember\" FROM member ";

        /// <summary>
        /// 会员：会员号为 memberno，否则手机号为 phone；没有为 null
        /// </summary>
        protected static MemberInfo FindMember(DbHelper db, string memberno, string phone)
        {
            // Null arguments are sent as '' so both tests stay plain equality. When one member
            // matches by number and another by phone, ORDER BY memberno=@p0 DESC puts the number
            // match first.
            Dictionary<string, object> row = db.Row(MemberSql + "WHERE memberno=@p0 OR phone=@p1 ORDER BY memberno=@p0 DESC LIMIT 1", memberno ?? "", phone ?? "");
            // The row's keys are the quoted aliases from MemberSql, so JObject maps them straight
            // onto MemberInfo properties by name.
            return row == null ? null : JObject.FromObject(row).ToObject<MemberInfo>();
        }

        /// <summary>
        /// 会员信息 JSON 中的折扣，没有会员为 100
        /// </summary>
        protected static decimal MemberDiscount(string memberInfo)
        {
            // A null or empty string, and JSON that parses to null, count as no member and give
            // 100, which leaves the total unchanged in Summary.
            MemberInfo member = string.IsNullOrEmpty(memberInfo) ? null : JsonConvert.DeserializeObject<MemberInfo>(memberInfo);
            return member == null ? 100 : member.Discount;
        }
    }
}
