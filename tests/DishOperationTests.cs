/*
 * Exercises urging and calling held dishes, returning and presenting dishes, and moving dish lines
 * between tables, all on orders placed through OrderController.Confirm. Line numbers "1" and "2"
 * are the confirmed order lines in order. Count asserts success and gives the number of rows.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using System.Collections.Generic;
using Xunit;

namespace ClientService.Tests
{
    public class DishOperationTests : TestBase
    {
        private int Count(APIResult result)
        {
            Assert.True(result.State, result.Msg);
            return ((List<Dictionary<string, object>>)result.Data).Count;
        }

        [Fact]
        public void UrgeAndCallHeldDishes()
        {
            // D001 and D002 are held (hangUp "Y") and D004 is not, so urging touches all three
            // lines while the ready list holds only the two held ones.
            order.Confirm(OrderOf("A01", "u1", Dish("D001", 1, 28, null, "Y"), Dish("D002", 1, 26, null, "Y"), Dish("D004", 1, 5)));
            Assert.Equal(3, table.UrgeDishes("pad1", "A01", "0001").Data);
            // The unaliased min(urge) column is read under the key min; a minimum of 1 means every
            // line was urged.
            Assert.Equal(1, Row("SELECT min(urge) FROM cybr_u_tmp_orderdish")["min"]);
            Assert.Equal(3, Count(table.GetTableDishs("pad1", "A01", false)));
            Assert.Equal(2, Count(table.GetTableReadyDishs("pad1", "A01", false)));
            Assert.True(table.CallDish("pad1", "A01", "1", "D001", "0001").State);
            // Once called, D001 is no longer held, so calling it again is refused and
            // CallAllDishes releases only the one line left.
            Assert.False(table.CallDish("pad1", "A01", "1", "D001", "0001").State);
            Assert.Equal(1, Count(table.GetTableReadyDishs("pad1", "A01", false)));
            Assert.Equal(1, table.CallAllDishes("pad1", "A01").Data);
            Assert.Equal(0, Count(table.GetTableReadyDishs("pad1", "A01", false)));
        }

        [Fact]
        public void ReturnAndPresentChangeTheTotal()
        {
            Confirm("A01");
            // Returning one of the two D001 at 28 takes the 61 bill to 33; the repeat with the two
            // counts swapped must be refused.
            Assert.True(order.ReturnOrderDish("pad1", "0001", "A01", "1", "D001", 2, 1, "太慢").State);
            Assert.Equal(33m, Bill("A01")["total"]);
            Assert.False(order.ReturnOrderDish("pad1", "0001", "A01", "1", "D001", 1, 2, "太慢").State);
            Assert.Equal("太慢", Row("SELECT returnreason FROM cybr_u_tmp_orderdish WHERE id=1 AND returnnum=1")["returnreason"]);

            // Presenting the D004 at 5 takes 33 to 28, and presenting it again with "N" puts the 5
            // back.
            Assert.True(order.PresentDish("pad1", "A01", "2", "D004", "Y", "送", "0001").State);
            Assert.Equal(28m, Bill("A01")["total"]);
            Assert.True(order.PresentDish("pad1", "A01", "2", "D004", "N", "", "0001").State);
            Assert.Equal(33m, Bill("A01")["total"]);
        }

        [Fact]
        public void ChangeDishMovesPartOrWholeLine()
        {
            string spicy = "B01^加辣^1^0^N";
            order.Confirm(OrderOf("A01", "u1", Dish("D001", 2, 28, spicy), Dish("D004", 1, 5, spicy)));
            table.OpenTable("pad1", "", "A02", 2, "", "0001");
            // Moving 3 of the 2 ordered D001 is refused. Moving 1 splits that line and D004 moves
            // whole, leaving 28 at A01 and 28 + 5 = 33 at A02.
            Assert.False(order.ChangeDish("pad1", "A01", "A02", "1", "D001", "3", "0001").State);
            Assert.True(order.ChangeDish("pad1", "A01", "A02", "1", "D001", "1", "0001").State);
            Assert.True(order.ChangeDish("pad1", "A01", "A02", "2", "D004", "1", "0001").State);
            Assert.Equal(28m, Bill("A01")["total"]);
            Assert.Equal(33m, Bill("A02")["total"]);
            string target = (string)Bill("A02")["billno"];
            // The behavior memo follows the dish: A02's bill holds one memo per moved line, and
            // the split D001 keeps one at A01.
            Assert.Equal(2L, Row("SELECT count(*) FROM cybr_u_orderdish_memo WHERE billno=@p0 AND tableno='A02'", target)["count"]);
            Assert.Equal(1L, Row("SELECT count(*) FROM cybr_u_orderdish_memo WHERE tableno='A01'")["count"]);
        }
    }
}
