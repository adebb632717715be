/*
 * Pays bills confirmed at 61 by member balance, vouchers, tickets and points, and by a cached part
 * plus an online payment, then checks payment rows, member balance, points, and bill and table
 * states. Paid sums one payway's amounts, and COALESCE turns the null SUM into 0 when there are
 * none. The last test expects a pre-checkout slip with a pay link and a printable image.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.CallBack;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Xunit;

namespace ClientService.Tests
{
    public class PaymentTests : TestBase
    {
        private static decimal Paid(string payway)
        {
            return (decimal)Row("SELECT COALESCE(SUM(amount), 0) AS amount FROM payment WHERE payway=@p0", payway)["amount"];
        }

        [Fact]
        public void MemberPayChecksOutTheBill()
        {
            string billno = (string)Confirm("A01").Data;
            MemberPayRequest pay = new MemberPayRequest { memberno = "M001", amount = 600, afterpay = true, operId = "0001", Data = new ReturnOrderDetailInfo { tableno = "A01" } };
            // An amount of 600 exceeds M001's balance; V002 is the voucher already used, so adding
            // it must fail as well.
            Assert.Equal("会员余额不足", order.MemberPay(pay).Msg);
            pay.amount = 50;
            pay.voucherTicketNo = "V002";
            pay.voucherTicketAmount = 30;
            Assert.False(order.MemberPay(pay).State);
            pay.voucherTicketNo = null;
            pay.voucherTicketAmount = 0;
            pay.ticketno = "T1";
            pay.ticketamt = 5;
            pay.intducamt = 6;
            pay.intducnum = 600;
            // 50 from the balance + 5 ticket + 6 for 600 points make exactly 61, after which the
            // bill is "P" and the table is free again.
            Assert.True(order.MemberPay(pay).State);
            Assert.Equal(450m, Row("SELECT balance FROM member WHERE memberno='M001' AND points=400")["balance"]);
            Assert.Equal(new[] { 50m, 5m, 6m }, new[] { Paid("MEMBER"), Paid("TICKET"), Paid("POINTS") });
            Assert.Equal("P", Row("SELECT state FROM bill WHERE billno=@p0", billno)["state"]);
            Assert.Equal("0", Row("SELECT state FROM dinner_table WHERE tableno='A01'")["state"]);
        }

        [Fact]
        public void CachedPartIsPaidOnceWithTheOnlinePayment()
        {
            Confirm("A01");
            // The ticket and points part is stored under payno P1 first; the online payment with
            // the same payno then adds 50 to reach 61.
            PayInfo cache = new PayInfo { sxid = "M001", ticketno = "T1", ticketamt = 5, intducamt = 6, intducnum = 600, tno = "A01", Data = new ReturnOrderDetailInfo { payno = "P1" } };
            Assert.True(order.CachePayOrder(cache).State);
            PayInfo online = new PayInfo { pay_way = "WX", payCode = "wx1", total_cost = 50, tno = "A01", Data = new ReturnOrderDetailInfo { payno = "P1" } };
            Dictionary<string, object> bill = (Dictionary<string, object>)order.PayOrder(online).Data;
            Assert.Equal(0m, bill["due"]);
            Assert.Equal("O", bill["state"]);
            // Repeating the online payment succeeds and records WX again (100 in all), yet the
            // cached 5 and 6 stay single and the points are taken only once.
            Assert.True(order.PayOrder(online).State);
            Assert.Equal(new[] { 100m, 5m, 6m }, new[] { Paid("WX"), Paid("TICKET"), Paid("POINTS") });
            Assert.Equal(400m, Row("SELECT points FROM member WHERE memberno='M001'")["points"]);
        }

        [Fact]
        public void PreCheckOutPrintLeavesSlipWithQrCode()
        {
            string billno = (string)Confirm("A01").Data;
            // A02 has no bill, so there is nothing to print.
            Assert.False(order.PreCheckOutPrint("", "A02", "0001").State);
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(order.PreCheckOutPrint("", "A01", "0001").Data);
            Assert.Contains("\"due\":61.0", json);
            Assert.Contains("/pay?clientid=", json);
            Assert.Contains("billno=" + billno, json);
            // The print task keeps the slip text and a Base64 image that System.Drawing must be
            // able to load.
            Dictionary<string, object> task = Row("SELECT content, image FROM print_task");
            Assert.Contains("宫保鸡丁", (string)task["content"]);
            using (Image image = Image.FromStream(new MemoryStream(Convert.FromBase64String((string)task["image"]))))
            {
                Assert.True(image.Width > 0);
            }
        }
    }
}
