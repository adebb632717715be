/*
 * Tests dish sales warnings and the waiting queue. A warning is set on D001 and read back as a
 * sold amount with a state text. Queue numbers are taken by party size, called, passed and finally
 * seated at a table, which opens a bill.
 */
using JalviNo.Dinner.MobileShop.ClientService.ClientController;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using System;
using System.Collections.Generic;
using Xunit;

namespace ClientService.Tests
{
    public class WarnQueuingTests : TestBase
    {
        [Fact]
        public void DishWarnCountsWhatIsSold()
        {
            DishWarnController warn = new DishWarnController();
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.True(warn.AddWarn("pad1", "D001", "", today, today, 3, 2, "0001").State);
            // Only the start date differs from the accepted call, and this one must be refused; an
            // unknown dish is refused too.
            Assert.False(warn.AddWarn("pad1", "D001", "", "2026/01/01", today, 3, 2, "0001").State);
            Assert.False(warn.AddWarn("pad1", "X999", "", today, today, 3, 2, "0001").State);

            Confirm("A01");
            Dictionary<string, object> row = ((List<Dictionary<string, object>>)warn.Query("pad1").Data)[0];
            // The 2 confirmed D001 count as sold and give 提示; one more makes 3 and 超量, matching
            // the 3 and 2 given to AddWarn.
            Assert.Equal(2m, row["sold"]);
            Assert.Equal("提示", row["state"]);
            order.Confirm(OrderOf("A01", "u2", Dish("D001", 1, 28)));
            Assert.Equal("超量", ((List<Dictionary<string, object>>)warn.Query("pad1").Data)[0]["state"]);

            Assert.True(warn.Cancel("pad1", "D001", "", "0001").State);
            // After the first cancel there is no warning left to cancel.
            Assert.False(warn.Cancel("pad1", "D001", "", "0001").State);
        }

        [Fact]
        public void QueuingTakeCallPassAndSeat()
        {
            QueuingNumController queuing = new QueuingNumController();
            // Data is an anonymous object whose ToString lists its members as "{ name = value, ...
            // }"; the second party of 2 gets A002 and counts the one group waiting ahead.
            Assert.Equal("{ cellno = A001, typeno = A, waiting = 0 }", queuing.TakeQueuing("pad1", "13900000000", "", "2").Data.ToString());
            Assert.Equal("{ cellno = A002, typeno = A, waiting = 1 }", queuing.TakeQueuing("pad1", "", "", "2").Data.ToString());
            Assert.Contains("B001", queuing.TakeQueuing("pad1", "", "", "6").Data.ToString());
            // A party of 20 and a count that is not a number are both refused.
            Assert.False(queuing.TakeQueuing("pad1", "", "", "20").State);
            Assert.False(queuing.TakeQueuing("pad1", "", "", "abc").State);
            Assert.Equal(3, ((List<Dictionary<string, object>>)queuing.QuerQueuingList("pad1", "").Data).Count);

            Assert.Contains("前面等待：1桌", (string)queuing.PrintNo("A002").Data);
            Assert.NotNull(Row("SELECT id FROM print_task"));
            Assert.False(queuing.PrintNo("Z001").State);

            Assert.True(queuing.CallQueuing("pad1", "A", "A001").State);
            Assert.True(queuing.PassQueuing("pad1", "A002").State);
            // A002 was passed, so it can no longer be called.
            Assert.False(queuing.CallQueuing("pad1", "A", "A002").State);
            // Seating A001 at A03 opens a bill there, empties the A queue, and records A03 against
            // A001 with state "2".
            APIResult seated = queuing.OpernTableToQueuing("pad1", "A001", "A03", 2, "0001");
            Assert.Equal(seated.Data, Row("SELECT billno FROM dinner_table WHERE tableno='A03' AND state='1'")["billno"]);
            Assert.Empty((List<Dictionary<string, object>>)queuing.QuerQueuingList("pad1", "A").Data);
            Assert.Equal("A03", Row("SELECT tableno FROM queuing WHERE cellno='A001' AND state='2'")["tableno"]);
        }
    }
}
