/*
 * Drives DisCountsController on a bill confirmed at A01 for 61 and on the sample operator and
 * vouchers, reading totals back through GetOrder.
 */
using JalviNo.Dinner.MobileShop.ClientService.ClientController;
using Xunit;

namespace ClientService.Tests
{
    public class DisCountsTests : TestBase
    {
        [Fact]
        public void ProjectWholeAndClear()
        {
            DisCountsController discounts = new DisCountsController();
            Confirm("A01");
            // Project P01 brings the 61 bill to 60; a whole-bill rate of 90 then gives 60 × 0.9 =
            // 54, while rates 0 and 120 are refused.
            Assert.Equal(60m, discounts.Project("pad1", "", "A01", "P01", "酒水节", "0001", "").Data);
            Assert.False(discounts.Project("pad1", "", "A01", "P99", "", "0001", "").State);
            Assert.Equal(54m, discounts.Whole("pad1", "", "A01", 90, "熟客", "0001", "M001").Data);
            Assert.False(discounts.Whole("pad1", "", "A01", 0, "", "0001", "").State);
            Assert.False(discounts.Whole("pad1", "", "A01", 120, "", "0001", "").State);
            Assert.Equal("M001", Row("SELECT memberno FROM bill WHERE reason='熟客'")["memberno"]);

            // Clearing type "0" drops the project discount but keeps the rate of 90, so 61 × 0.9 =
            // 54.9; type "1" restores 61, and an unknown type fails.
            Assert.True(discounts.ClearDisCounts("pad1", "A01", "0", "0001").State);
            Assert.Equal(54.9m, Bill("A01")["total"]);
            Assert.True(discounts.ClearDisCounts("pad1", "A01", "1", "0001").State);
            Assert.Equal(61m, Bill("A01")["total"]);
            Assert.False(discounts.ClearDisCounts("pad1", "A01", "9", "0001").State);
        }

        [Fact]
        public void LimitAndVoucherChecks()
        {
            DisCountsController discounts = new DisCountsController();
            // A rate of 80 passes for operator 0001, while 70 fails with a message that names 80.
            Assert.True(discounts.CheckLimit("pad1", 80, "0001").State);
            Assert.Contains("80", discounts.CheckLimit("pad1", 70, "0001").Msg);
            Assert.Equal(50m, discounts.CheckVoucher("pad1", 120, "V001").Data);
            Assert.False(discounts.CheckVoucher("pad1", 50, "V001").State);
            Assert.Equal("代金券已使用", discounts.CheckVoucher("pad1", 120, "V002").Msg);
        }
    }
}
