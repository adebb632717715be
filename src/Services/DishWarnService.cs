/*
 * Maintains per-dish sales-warning thresholds in dish_warn and reports how much of each dish has
 * sold within its date range. AddWarn inserts or replaces a threshold and Cancel deletes it. Query
 * computes the sold quantity and a state label from order lines each time it runs.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using System;
using System.Globalization;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// 菜品超量提示服务
    /// </summary>
    public class DishWarnService : BusinessService, IDishWarnService
    {
        public APIResult AddWarn(string uuid, string dishNo, string dishSpec, string beginDate, string endDate, int num_warn, int num_warn_inform, string operId)
        {
            DateTime begin, end;
            // Both dates must be exactly yyyy-MM-dd. Equal begin and end dates are allowed; a
            // begin after the end fails.
            if (!DateTime.TryParseExact(beginDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out begin)
                || !DateTime.TryParseExact(endDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end) || begin > end)
            {
                return Fail("日期不正确");
            }
            return Run("设置超量提示", db =>
            {
                if (db.Scalar("SELECT dishname FROM dish WHERE dishno=@p0 AND spec=@p1", dishNo, dishSpec ?? "") == null) return Fail("菜品不存在");
                // Upserts on (dishno, spec). A null spec is stored as '', which matches the dish
                // lookup above and the delete in Cancel.
                db.Execute("INSERT INTO dish_warn VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6) ON CONFLICT (dishno, spec) DO UPDATE SET "
                    + "begindate=@p2, enddate=@p3, num_warn=@p4, num_warn_inform=@p5, operid=@p6", dishNo, dishSpec ?? "", begin, end, num_warn, num_warn_inform, operId);
                return Ok();
            });
        }

        public APIResult Cancel(string uuid, string dishNo, string dishSpec, string operId)
        {
            return Run("取消超量提示", db => db.Execute("DELETE FROM dish_warn WHERE dishno=@p0 AND spec=@p1", dishNo, dishSpec ?? "") == 0
                ? Fail("该菜品没有超量提示") : Ok());
        }

        public APIResult Query(string uuid)
        {
            // sold sums num over order lines whose operdate falls in the range, both ends
            // included. num_warn is tested first: with num_warn 50 and num_warn_inform 40, sold 45
            // gives 提示 and 55 gives 超量. The LEFT JOIN keeps warnings whose dish row is gone, with
            // a null dishname.
            return Run("查询超量提示", db => Ok(db.Query("SELECT *, CASE WHEN sold >= num_warn THEN '超量' WHEN sold >= num_warn_inform THEN '提示' ELSE '' END AS state FROM "
                + "(SELECT w.dishno, w.spec, d.dishname, w.begindate, w.enddate, w.num_warn, w.num_warn_inform, (SELECT COALESCE(SUM(o.num), 0) "
                + "FROM cybr_u_tmp_orderdish o WHERE o.dishno=w.dishno AND o.spec=w.spec AND o.operdate::date BETWEEN w.begindate AND w.enddate) AS sold "
                + "FROM dish_warn w LEFT JOIN dish d ON d.dishno=w.dishno AND d.spec=w.spec) s ORDER BY dishno, spec")));
        }
    }
}
