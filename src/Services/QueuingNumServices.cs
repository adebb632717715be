/*
 * Runs the waiting queue. TakeQueuing assigns a number by party size, and QuerQueuingList lists
 * waiting and called numbers. SetState moves a number on from state 0 or 1. OpernTableToQueuing
 * opens a table through IDinnerTableService before marking the number seated, and PrintNo formats
 * a ticket and queues it in print_task.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using System.Collections.Generic;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// 排队叫号服务。状态：0 等待，1 已叫，2 已入座，3 已过号
    /// </summary>
    public class QueuingNumServices : BusinessService, IQueuingNumServices
    {
        public APIResult TakeQueuing(string uuid, string phone, string memberNo, string presonNum)
        {
            int persons;
            // presonNum must parse as a positive integer before the database is used.
            if (!int.TryParse(presonNum, out persons) || persons <= 0) return Fail("人数不正确");
            return Run("取号", db =>
            {
                // Picks a paihao_type whose minnum to maxnum range contains the party size, both
                // ends included.
                string typeno = (string)db.Scalar("SELECT typeno FROM paihao_type WHERE @p0 BETWEEN minnum AND maxnum", persons);
                if (typeno == null) return Fail("没有适合该人数的桌型");
                // The number is the type code plus the count of all rows of that type plus one,
                // padded to three digits. With four rows for type A it is A005. Past 999 it simply
                // grows to four digits.
                string cellno = typeno + ((long)db.Scalar("SELECT count(*) + 1 FROM queuing WHERE typeno=@p0", typeno)).ToString("000");
                // Counted before the insert, so waiting does not include the new number itself.
                long waiting = (long)db.Scalar("SELECT count(*) FROM queuing WHERE typeno=@p0 AND state='0'", typeno);
                db.Execute("INSERT INTO queuing (cellno, typeno, phone, memberno, personnum, takedate) VALUES (@p0, @p1, @p2, @p3, @p4, now())",
                    cellno, typeno, phone, memberNo, persons);
                return Ok(new { cellno, typeno, waiting });
            });
        }

        public APIResult QuerQueuingList(string uuid, string tableType)
        {
            // A null or empty tableType lists every type.
            return Run("查询排队", db => Ok(db.Query("SELECT * FROM queuing WHERE state IN ('0', '1') AND (@p0 = '' OR typeno=@p0) ORDER BY takedate, cellno", tableType ?? "")));
        }

        /// <summary>
        /// 等待或已叫的号改为 state
        /// </summary>
        private static APIResult SetState(string name, string cellNo, string state, string tableNo = null)
        {
            // Only numbers still in state 0 or 1 change, and a null tableNo keeps the stored
            // table. Zero updated rows is reported as missing or already handled.
            return Run(name, db => db.Execute("UPDATE queuing SET state=@p1, tableno=COALESCE(@p2, tableno) WHERE cellno=@p0 AND state IN ('0', '1')", cellNo, state, tableNo) == 0
                ? Fail("排队号不存在或已处理") : Ok());
        }

        public APIResult CallQueuing(string uuid, string tableType, string cellNo)
        {
            return SetState("叫号", cellNo, "1");
        }

        public APIResult PassQueuing(string uuid, string cellNo)
        {
            return SetState("过号", cellNo, "3");
        }

        public APIResult OpernTableToQueuing(string uuid, string cellNo, string tableNo, int presonNum, string operId)
        {
            // Checked first, so a number already handled never opens a table. The check and the
            // later state change run in separate Run calls.
            APIResult waiting = Run("排队开台", db => db.Scalar("SELECT state FROM queuing WHERE cellno=@p0 AND state IN ('0', '1')", cellNo) == null
                ? Fail("排队号不存在或已处理") : Ok());
            if (!waiting.State) return waiting;
            APIResult open = ServiceFactory.CreateService<IDinnerTableService>().OpenTable(uuid, "", tableNo, presonNum, "", operId, false);
            if (!open.State) return open;
            // The number is marked seated (2) with its table only after OpenTable reports success.
            // The caller receives the OpenTable result.
            SetState("排队开台", cellNo, "2", tableNo);
            return open;
        }

        public APIResult PrintNo(string quequeno)
        {
            return Run("打印排队号", db =>
            {
                // waiting counts the state-0 numbers of the same type whose cellno sorts before
                // this one.
                Dictionary<string, object> row = db.Row("SELECT q.cellno, p.typename, q.personnum, q.takedate, (SELECT count(*) FROM queuing w WHERE w.typeno=q.typeno "
                    + "AND w.state='0' AND w.cellno < q.cellno) AS waiting FROM queuing q LEFT JOIN paihao_type p ON p.typeno=q.typeno WHERE q.cellno=@p0", quequeno);
                if (row == null) return Fail("排队号不存在");
                string text = string.Format("排队号：{0}\n桌型：{1}\n人数：{2}\n取号时间：{3:yyyy-MM-dd HH:mm}\n前面等待：{4}桌", row["cellno"], row["typename"],
                    row["personnum"], row["takedate"], row["waiting"]);
                db.Execute("INSERT INTO print_task (content, createdate) VALUES (@p0, now())", text);
                return Ok(text);
            });
        }
    }
}
