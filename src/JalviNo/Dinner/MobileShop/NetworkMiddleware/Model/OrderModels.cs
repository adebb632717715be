/*
 * Plain data shapes for ordering: the scan-code order with its detail list, dish behaviors, the
 * offline order line and memo rows, the priced line from offline calculation, and member data.
 * They hold no logic. Several field meanings follow from how BusinessService and
 * DinnerTableService read and change the matching columns.
 */
using System;
using System.Collections.Generic;

namespace JalviNo.Dinner.MobileShop.NetworkMiddleware.Model
{
    /// <summary>
    /// 扫码点餐订单
    /// </summary>
    public class ScanCodeOrderMasterModel
    {
        public string UID { get; set; }
        public string memo { get; set; }
        public int? personnum { get; set; }
        public string empno { get; set; }
        public string operId { get; set; }
        /// <summary>
        /// In each detail the numbers ordernum, saleprice, saleprice_org and add_suit are nullable,
        /// so a value the sender leaves out stays null instead of becoming 0.
        /// </summary>
        public List<ScanCodeOrderDetailModel> Details { get; set; }
    }

    /// <summary>
    /// 扫码点餐订单明细
    /// </summary>
    public class ScanCodeOrderDetailModel
    {
        public string itemno { get; set; }
        public string item_spec { get; set; }
        public string ordishno { get; set; }
        public string ordishspec { get; set; }
        public decimal? ordernum { get; set; }
        public decimal? saleprice { get; set; }
        public decimal? saleprice_org { get; set; }
        public string suitflag { get; set; }
        public string suitno { get; set; }
        public decimal? add_suit { get; set; }
        public string special { get; set; }
        public string hangUp { get; set; }
        public string memo { get; set; }
        public string behaviors { get; set; }
    }

    /// <summary>
    /// 菜品做法
    /// </summary>
    public class DishBehavior
    {
        public string BehaviorNo { get; set; }
        public string BehaviorName { get; set; }
        public decimal? AddPrice { get; set; }
        public decimal Count { get; set; }
        public string QtyFlag { get; set; }
    }

    /// <summary>
    /// 点菜明细（线下临时表）
    /// </summary>
    public class cybr_u_tmp_orderdish
    {
        /// <summary>
        /// id is the line number within a bill: NextLineId hands out the highest id plus one, and
        /// MergeTable shifts merged lines by the main bill's highest id.
        /// </summary>
        public int id { get; set; }
        public string billno { get; set; }
        public string tableno { get; set; }
        public string dishno { get; set; }
        public string spec { get; set; }
        public string ordishno { get; set; }
        public string ordishspec { get; set; }
        public decimal num { get; set; }
        public decimal price { get; set; }
        public decimal price_org { get; set; }
        /// <summary>
        /// LineAmount adds amt_add once to price times num before the discount, so it is a
        /// surcharge for the whole line, not per unit.
        /// </summary>
        public decimal amt_change { get; set; }
        public decimal amt_add { get; set; }
        public string change_dish { get; set; }
        public string suitflag { get; set; }
        public string suitno { get; set; }
        public string special { get; set; }
        public string seatflag { get; set; }
        public string dishflag { get; set; }
        public string weigh { get; set; }
        public DateTime operdate { get; set; }
        /// <summary>
        /// discount is a percentage for LineAmount: 100 keeps full price and 90 takes off a tenth.
        /// </summary>
        public decimal discount { get; set; }
        /// <summary>
        /// Through DbHelper.Insert this becomes the column hangup, which CallDish and
        /// GetTableReadyDishs test for 'Y' and calling sets to 'N'.
        /// </summary>
        public string hangUp { get; set; }
        public string memo { get; set; }
        public string vch_print_memo { get; set; }
    }

    /// <summary>
    /// 点菜备注（做法、整单备注）
    /// </summary>
    public class cybr_u_orderdish_memo
    {
        /// <summary>
        /// When tables merge, positive ids are shifted by the main bill's highest line id and id 0
        /// is left as 0.
        /// </summary>
        public int id { get; set; }
        public string billno { get; set; }
        public string tableno { get; set; }
        public int int_pm_id { get; set; }
        public string type { get; set; }
        public string no { get; set; }
        public string print_memo { get; set; }
        public decimal num { get; set; }
        public decimal price { get; set; }
        public string qtyflag { get; set; }
        public string hand { get; set; }
        public string weigh { get; set; }
    }

    /// <summary>
    /// 线下计价后的明细
    /// </summary>
    public class ReturnOrderDetailInfo
    {
        public string billno { get; set; }
        public string tableno { get; set; }
        public string payno { get; set; }
        public int id { get; set; }
        public string dishno { get; set; }
        public string spec { get; set; }
        public decimal num { get; set; }
        public decimal price { get; set; }
        public decimal num_amt { get; set; }
        /// <summary>
        /// ticket_amt is a string, while the other amounts here are decimal.
        /// </summary>
        public string ticket_amt { get; set; }
    }

    /// <summary>
    /// 会员信息
    /// </summary>
    public class MemberInfo
    {
        /// <summary>
        /// FindMember fills these properties from the quoted column aliases in MemberSql, which use
        /// the same names.
        /// </summary>
        public string MemberNo { get; set; }
        public string MemberName { get; set; }
        public string Phone { get; set; }
        public decimal Balance { get; set; }
        public decimal Points { get; set; }
        /// <summary>
        /// Discount is a percentage: Summary multiplies the total by it over 100, and
        /// MemberDiscount gives 100 when no member is passed, leaving the total unchanged.
        /// </summary>
        public decimal Discount { get; set; }
        public string IsTempMember { get; set; }
    }
}
