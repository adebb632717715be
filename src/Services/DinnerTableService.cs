/*
 * Implements the table operations on the POS database. Every database change goes through Run, so
 * a call's work shares one transaction that commits only on success. Apart from OpenTable, each
 * call goes through OnTable. It looks up the table's open bill and fails with a message when there
 * is none. The call then acts on that bill's row, its cybr_u_tmp_orderdish lines, its
 * cybr_u_orderdish_memo rows and the dinner_table rows.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using System.Collections.Generic;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// 餐台服务：开台、改台、换台、并台、撤台、催菜、叫起
    /// </summary>
    public class DinnerTableService : BusinessService, IDinnerTableService
    {
        public APIResult OpenTable(string uuid, string billno, string tableNo, int personNum, string remark, string operId, bool isPreOrder)
        {
            // Delegates to OpenTableBill, which checks the table is free, picks or reuses the bill
            // number and marks the table open.
            return Run("开台", db => OpenTableBill(db, billno, tableNo, personNum, remark, operId));
        }

        /// <summary>
        /// 在餐台的未结账单上执行
        /// </summary>
        private static APIResult OnTable(string name, string tableNo, System.Func<DbHelper, string, APIResult> work)
        {
            // The bill lookup runs in the same transaction as work, so work gets the bill that is
            // open when it starts.
            return Run(name, db =>
            {
                string billno = TableBill(db, tableNo);
                return billno == null ? Fail("餐台未开台") : work(db, billno);
            });
        }

        public APIResult ModifyOpenedTable(string uuid, string tableNo, int personNum, string waiter, string operId, string seatNo, string memberNo, string remark)
        {
            return OnTable("修改开台信息", tableNo, (db, billno) =>
            {
                // A personNum of zero or less keeps the current count, while remark is always
                // written, so a null remark clears it; personNum 0 with remark "window" changes
                // only the remark.
                db.Execute("UPDATE bill SET personnum=CASE WHEN @p1 > 0 THEN @p1 ELSE personnum END, remark=@p2 WHERE billno=@p0", billno, personNum, remark);
                return Ok(billno);
            });
        }

        public APIResult ChangeTable(string uuid, string tableNo, string targetTableNo, string operId)
        {
            return OnTable("换台", tableNo, (db, billno) =>
            {
                // Scalar gives null for a missing target table, which also differs from '0', so
                // both a missing and an occupied target are refused.
                if ((string)db.Scalar("SELECT state FROM dinner_table WHERE tableno=@p0", targetTableNo) != "0") return Fail("目标餐台不存在或已开台");
                FreeTable(db, tableNo);
                // After the source is freed, the target takes over the bill, and the bill, its
                // lines and its memo rows all move to the target table number; billno stays the
                // same.
                db.Execute("UPDATE dinner_table SET state='1', billno=@p0 WHERE tableno=@p1; UPDATE bill SET tableno=@p1 WHERE billno=@p0; "
                    + "UPDATE cybr_u_tmp_orderdish SET tableno=@p1 WHERE billno=@p0; UPDATE cybr_u_orderdish_memo SET tableno=@p1 WHERE billno=@p0", billno, targetTableNo);
                return Ok(billno);
            });
        }

        public APIResult MergeTable(string uuid, string mainTableNo, string subTableNo, string operId)
        {
            // Checked before any transaction is opened, so this failure is neither logged by Run
            // nor touches the database.
            if (mainTableNo == subTableNo) return Fail("不能并入同一餐台");
            return OnTable("并台", mainTableNo, (db, billno) =>
            {
                string subBill = TableBill(db, subTableNo);
                if (subBill == null) return Fail("被并餐台未开台");
                int last = NextLineId(db, billno) - 1;
                // Memo rows with id 0 keep 0 while positive ids get the same shift as the lines.
                // The sub bill's person count is added to the main bill, and the sub bill is
                // closed with state 'C'.
                db.Execute("UPDATE cybr_u_tmp_orderdish SET billno=@p0, tableno=@p1, id=id+@p2 WHERE billno=@p3; "
                    + "UPDATE cybr_u_orderdish_memo SET billno=@p0, tableno=@p1, id=CASE WHEN id > 0 THEN id+@p2 ELSE 0 END WHERE billno=@p3; "
                    + "UPDATE bill SET personnum=personnum+(SELECT personnum FROM bill WHERE billno=@p3) WHERE billno=@p0; "
                    + "UPDATE bill SET state='C' WHERE billno=@p3", billno, mainTableNo, last, subBill);
                // Only the sub table is freed; the main table keeps its bill.
                FreeTable(db, subTableNo);
                return Ok(billno);
            });
        }

        public APIResult UrgeDishes(string uuid, string tableNo, string operId)
        {
            // Only lines with a positive quantity are urged, and Data holds the number of changed
            // rows; 0 when none qualify, which still counts as success.
            return OnTable("催菜", tableNo, (db, billno) => Ok(db.Execute("UPDATE cybr_u_tmp_orderdish SET urge=urge+1 WHERE billno=@p0 AND num > 0", billno)));
        }

        public APIResult CallAllDishes(string uuid, string tableNo)
        {
            // Data holds how many hung-up lines were called; a table with none still succeeds with
            // 0.
            return OnTable("全部叫起", tableNo, (db, billno) => Ok(db.Execute("UPDATE cybr_u_tmp_orderdish SET hangup='N' WHERE billno=@p0 AND hangup='Y'", billno)));
        }

        public APIResult CallDish(string uuid, string tableNo, string dishInitId, string dishNo, string operId)
        {
            // The line must match id and dish number and still be hung up. Zero changed rows, from
            // a wrong id or dish or a line already called, gives a failure.
            return OnTable("叫起", tableNo, (db, billno) =>
                db.Execute("UPDATE cybr_u_tmp_orderdish SET hangup='N' WHERE billno=@p0 AND id=@p1 AND dishno=@p2 AND hangup='Y'", billno, int.Parse(dishInitId), dishNo) == 0
                    ? Fail("该菜品不存在或未挂起") : Ok());
        }

        public APIResult CancelOpenedTable(string uuid, string tableNo, string billno, string operId)
        {
            return OnTable("撤台", tableNo, (db, tableBill) =>
            {
                // The given billno must equal the table's open bill before anything changes.
                if (tableBill != billno) return Fail("账单与餐台不符");
                // Any line with a positive quantity blocks cancelling; lines with num 0 or less do
                // not count.
                if ((long)db.Scalar("SELECT count(*) FROM cybr_u_tmp_orderdish WHERE billno=@p0 AND num > 0", billno) > 0) return Fail("已点菜，不能撤台");
                db.Execute("UPDATE bill SET state='C' WHERE billno=@p0", billno);
                FreeTable(db, tableNo);
                return Ok(billno);
            });
        }

        public APIResult GetTableDishs(string uuid, string tableNo, bool isAfter)
        {
            return OnTable("获取餐台菜品", tableNo, (db, billno) => Ok(Lines(db, billno)));
        }

        public APIResult GetTableReadyDishs(string uuid, string tableNo, bool isAfter)
        {
            // The extra condition keeps only hung-up lines, still priced the same way as in
            // GetTableDishs.
            return OnTable("获取待叫起菜品", tableNo, (db, billno) => Ok(Lines(db, billno, " AND o.hangup='Y'")));
        }
    }
}
