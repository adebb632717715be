/*
 * Looks up members by member number or phone and returns the matching rows serialised as a JSON
 * string.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using Newtonsoft.Json;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// 会员服务
    /// </summary>
    public class MemberServices : BusinessService, IMemberServices
    {
        /// <summary>
        /// 按会员号（MemberNo）或手机号（Phone）查询会员，Data 为会员列表的 JSON
        /// </summary>
        public APIResult GetMember(string uuid, string value, string field)
        {
            // Only these two field names map to a column, so memberno or phone is the only text
            // ever spliced into the SQL. Anything else fails without a query.
            string column = field == "MemberNo" ? "memberno" : field == "Phone" ? "phone" : null;
            if (column == null) return Fail("查询字段无效");
            return Run("查询会员", db => Ok(JsonConvert.SerializeObject(db.Query(MemberSql + "WHERE " + column + "=@p0", value))));
        }
    }
}
