/*
 * Covers a bill's life at the table and the ordering path: opening, changing, merging and
 * cancelling tables, pricing an order, confirming orders and pre-orders, refusing sold-out dishes,
 * and reading a bill with or without member discount. Totals follow the prices sent with each
 * dish, 2 × 28 + 5 = 61 for the shared Confirm.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using System.Collections.Generic;
using Xunit;

namespace ClientService.Tests
{
    public class TableOrderTests : TestBase
    {
        [Fact]
        public void OpenModifyChangeMergeCancel()
        {
            string billno = (string)table.OpenTable("pad1", "", "A01", 2, "", "0001").Data;
            Assert.Equal("O", Row("SELECT state FROM bill WHERE billno=@p0 AND personnum=2", billno)["state"]);
            // A table that already has an open bill cannot be opened again.
            Assert.False(table.OpenTable("pad1", "", "A01", 2, "", "0001").State);

            Assert.True(table.ModifyTable("pad1", "A01", 3, "靠窗", "0001").State);
            Assert.Equal(3, Row("SELECT personnum FROM bill WHERE billno=@p0", billno)["personnum"]);

            // Changing tables moves the bill itself: A01 is freed, A02 is occupied with the same
            // bill number, and the bill's tableno follows.
            Assert.True(table.ChangeTable("pad1", "A01", "A02", "0001").State);
            Assert.Equal("0", Row("SELECT state FROM dinner_table WHERE tableno='A01'")["state"]);
            Assert.Equal(billno, Row("SELECT billno FROM dinner_table WHERE tableno='A02' AND state='1'")["billno"]);
            Assert.Equal("A02", Row("SELECT tableno FROM bill WHERE billno=@p0", billno)["tableno"]);

            // The A02 order goes onto the moved bill, while B01 gets its bill through Confirm
            // alone.
            Assert.True(Confirm("A02", "u1").State);
            Assert.True(Confirm("B01", "u2").State);
            string subBill = (string)Row("SELECT billno FROM dinner_table WHERE tableno='B01'")["billno"];
            // Merging closes B01's bill as "C" and frees B01, and A02's bill gets all 4 lines, 61
            // + 61 = 122, and 4 persons.
            Assert.True(table.MergeTable("pad1", "A02", "B01", "0001").State);
            Assert.Equal("C", Row("SELECT state FROM bill WHERE billno=@p0", subBill)["state"]);
            Assert.Equal("0", Row("SELECT state FROM dinner_table WHERE tableno='B01'")["state"]);
            Dictionary<string, object> merged = Bill("A02");
            Assert.Equal(4, ((List<Dictionary<string, object>>)merged["dishes"]).Count);
            Assert.Equal(4, merged["personnum"]);
            Assert.Equal(122m, merged["total"]);
            // The merged bill cannot be cancelled; the empty A03 bill below can, and only with its
            // own bill number.
            Assert.False(table.CancelTable("pad1", "A02", billno, "0001").State);

            string empty = (string)table.OpenTable("pad1", "", "A03", 2, "", "0001").Data;
            Assert.False(table.CancelTable("pad1", "A03", billno, "0001").State);
            Assert.True(table.CancelTable("pad1", "A03", empty, "0001").State);
            Assert.Equal("C", Row("SELECT state FROM bill WHERE billno=@p0", empty)["state"]);
            Assert.Equal("0", Row("SELECT state FROM dinner_table WHERE tableno='A03'")["state"]);
        }

        [Fact]
        public void RequestOfflineDataPricesLines()
        {
            // The same two extras are sent as JSON for D001 and in caret form
            // (No^Name^Count^AddPrice^QtyFlag) for D002, where B01 adds 0 instead of 1.
            var request = OrderOf("A01", "u1",
                Dish("D001", 2, 28, "[{\"BehaviorNo\":\"B01\",\"BehaviorName\":\"加辣\",\"AddPrice\":1,\"Count\":1,\"QtyFlag\":\"N\"},"
                    + "{\"BehaviorNo\":\"B02\",\"BehaviorName\":\"大份\",\"AddPrice\":5,\"Count\":1,\"QtyFlag\":\"B\"}]"),
                Dish("D002", 2, 26, "B01^加辣^1^0^N|B02^大份^1^5^B"),
                Dish("Dis0005", 1, -3));
            var lines = (List<ReturnOrderDetailInfo>)order.RequestOfflineData(request).Data;
            Assert.Equal(2, lines.Count);
            Assert.StartsWith("P", lines[0].payno);
            // Extras count per unit: D001 gives 2 × (28 + 1 + 5) = 68 and D002 gives 2 × (26 + 0 +
            // 5) = 62; Dis0005 gives no line of its own.
            Assert.Equal(new[] { 68m, 62m }, new[] { lines[0].num_amt, lines[1].num_amt });
            Assert.Equal("68.00", lines[0].ticket_amt);
            // Pricing leaves A01 free.
            Assert.Equal("0", Row("SELECT state FROM dinner_table WHERE tableno='A01'")["state"]);

            request.sxid = "M001";
            request.phoneno = "13800000001";
            lines = (List<ReturnOrderDetailInfo>)order.RequestOfflineData(request).Data;
            // With member M001 both lines get 0.9: 68 × 0.9 = 61.2 and 62 × 0.9 = 55.8.
            Assert.Equal(new[] { 61.2m, 55.8m }, new[] { lines[0].num_amt, lines[1].num_amt });
        }

        [Fact]
        public void ConfirmStoresOnceAndPreOrderIsTakenOver()
        {
            var request = OrderOf("A01", "u1", Dish("D001", 2, 28, "[{\"BehaviorNo\":\"B01\",\"BehaviorName\":\"加辣\",\"AddPrice\":0,\"Count\":1,\"QtyFlag\":\"N\"}]"), Dish("D004", 1, 5));
            request.Data.memo = "少盐";
            string billno = (string)order.Confirm(request).Data;
            Assert.Equal(billno, Row("SELECT billno FROM dinner_table WHERE tableno='A01' AND state='1'")["billno"]);
            // Confirming the same request again succeeds but adds no lines or memo rows, and the
            // total stays 61 because B01 adds 0 here.
            Assert.True(order.Confirm(request).State);
            Assert.Equal(2L, Row("SELECT count(*) FROM cybr_u_tmp_orderdish WHERE billno=@p0", billno)["count"]);
            Assert.Equal(2L, Row("SELECT count(*) FROM cybr_u_orderdish_memo WHERE billno=@p0", billno)["count"]);
            Assert.Equal(61m, Bill("A01")["total"]);

            // A pre-order has no table; opening B02 with reserve R0001 takes it over, uses R0001
            // as the bill number and brings its 26 onto the bill.
            var preOrder = OrderOf("", "u2", Dish("D002", 1, 26));
            preOrder.reserveId = "R0001";
            Assert.True(order.ConfirmPreOrdering(preOrder).State);
            Assert.Equal("R0001", table.OpenTable("pad1", "R0001", "B02", 4, "", "0001").Data);
            Assert.Equal(26m, Bill("B02")["total"]);
        }

        [Fact]
        public void SoldOutDishIsRefused()
        {
            Assert.True(order.DishMakeOut("pad1", "A01", "D004", "1", "0001").State);
            Assert.False(order.DishMakeOut("pad1", "A01", "X999", "1", "0001").State);
            APIResult priced = order.RequestOfflineData(OrderOf("A01", "u1", Dish("D004", 1, 5)));
            // D004 is the sample's 可乐; pricing names the sold-out dish, and Confirm at A02 fails
            // without storing any dish line, not even D001.
            Assert.Equal("菜品已沽清：可乐", priced.Msg);
            Assert.False(Confirm("A02").State);
            Assert.Null(Row("SELECT * FROM cybr_u_tmp_orderdish"));
        }

        [Fact]
        public void GetOrderWithMemberDiscount()
        {
            Confirm("A01");
            Dictionary<string, object> bill = Bill("A01");
            Assert.Equal(2, ((List<Dictionary<string, object>>)bill["dishes"]).Count);
            Assert.Equal(61m, bill["due"]);
            // The member rate applies only when isdiscount is true: 61 × 0.9 = 54.9, otherwise the
            // total stays 61.
            Assert.Equal(54.9m, Bill("A01", true, "M001")["total"]);
            Assert.Equal(61m, Bill("A01", false, "M001")["total"]);
        }
    }
}
