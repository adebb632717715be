/*
 * Applies, checks and clears discounts on open bills and validates vouchers, with all database
 * work going through Run. Project and Whole share Discount, which resolves the open bill and lets
 * a callback write the discount. It then records the reason and member and returns the
 * recalculated total from Summary. CheckLimit and CheckVoucher only read. ClearDisCounts sets line
 * or bill discounts back to 100.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using System.Collections.Generic;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// 折扣与代金券服务
    /// </summary>
    public class DisCountsService : BusinessService, IDisCountsService
    {
        /// <summary>
        /// 在未结账单上打折：记下原因与会员，返回新合计
        /// </summary>
        private static APIResult Discount(string name, string billno, string tableno, string as_reason, string memberno, System.Func<DbHelper, string, APIResult> work)
        {
            // The callback returns null to go on. Any non-null result is returned as it is, and
            // the reason and member columns stay untouched.
            return Run(name, db =>
            {
                string no = OpenBill(db, billno, tableno);
                if (no == null) return Fail("账单不存在或已结");
                APIResult refused = work(db, no);
                if (refused != null) return refused;
                // NULLIF turns an empty memberno into NULL, so COALESCE keeps the member already
                // on the bill. A null or empty as_reason still overwrites reason.
                db.Execute("UPDATE bill SET reason=@p1, memberno=COALESCE(NULLIF(@p2, ''), memberno) WHERE billno=@p0", no, as_reason, memberno);
                return Ok(Summary(db, no)["total"]);
            });
        }

        public APIResult Project(string uuid, string billno, string tableno, string projectno, string as_reason, string operId, string memberno)
        {
            return Discount("方案折扣", billno, tableno, as_reason, memberno, (db, no) =>
            {
                Dictionary<string, object> project = db.Row("SELECT discount, seriesno FROM discount_project WHERE projectno=@p0", projectno);
                if (project == null) return Fail("折扣方案不存在");
                // A NULL seriesno discounts every line of the bill. Otherwise only lines whose
                // dish (same dishno and spec) belongs to that series are discounted. The ::varchar
                // cast gives the parameter a type for the IS NULL test.
                db.Execute("UPDATE cybr_u_tmp_orderdish o SET discount=@p1 WHERE billno=@p0 AND (@p2::varchar IS NULL OR EXISTS "
                    + "(SELECT 1 FROM dish d WHERE d.dishno=o.dishno AND d.spec=o.spec AND d.seriesno=@p2))", no, project["discount"], project["seriesno"]);
                return null;
            });
        }

        public APIResult Whole(string uuid, string billno, string tableno, decimal int_discount, string as_reason, string operId, string memberno)
        {
            // The range check runs before any database call: 85 passes, while 0 and 101 fail.
            if (int_discount <= 0 || int_discount > 100) return Fail("折扣须大于0且不超过100");
            return Discount("整单折扣", billno, tableno, as_reason, memberno, (db, no) =>
            {
                db.Execute("UPDATE bill SET discount=@p1 WHERE billno=@p0", no, int_discount);
                return null;
            });
        }

        public APIResult CheckLimit(string uuid, decimal num_discount, string operId)
        {
            return Run("检查折扣权限", db =>
            {
                object limit = db.Scalar("SELECT discount_limit FROM operator WHERE operid=@p0", operId);
                if (limit == null) return Fail("操作员不存在");
                // Passes when the requested value is at least the operator's discount_limit. With
                // a limit of 80, a request of 85 passes and 70 fails.
                return num_discount >= (decimal)limit ? Ok() : Fail("超出折扣权限，最低可打" + limit);
            });
        }

        public APIResult CheckVoucher(string uuid, decimal costAmount, string ticketNo)
        {
            return Run("检查代金券", db =>
            {
                Dictionary<string, object> voucher = db.Row("SELECT amount, mincost, used FROM voucher WHERE ticketno=@p0", ticketNo);
                if (voucher == null) return Fail("代金券不存在");
                // Only reads the voucher; UseVoucher in OrderServices is what marks it used. On
                // success Data is the voucher amount.
                if ((string)voucher["used"] == "Y") return Fail("代金券已使用");
                if (costAmount < (decimal)voucher["mincost"]) return Fail("消费未满" + voucher["mincost"] + "元，不能使用代金券");
                return Ok(voucher["amount"]);
            });
        }

        public APIResult ClearDisCounts(string uuid, string tableno, string kind, string operId)
        {
            // Kind 0 resets every line discount. Kind 1 resets the bill discount and clears the
            // reason. Any other kind fails before the database is used.
            string sql = kind == "0" ? "UPDATE cybr_u_tmp_orderdish SET discount=100 WHERE billno=@p0"
                : kind == "1" ? "UPDATE bill SET discount=100, reason=NULL WHERE billno=@p0" : null;
            if (sql == null) return Fail("清除类型无效");
            return Run("清除折扣", db =>
            {
                string billno = TableBill(db, tableno);
                if (billno == null) return Fail("餐台未开台");
                db.Execute(sql, billno);
                return Ok();
            });
        }
    }
}
