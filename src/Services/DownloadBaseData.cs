/*
 * Serves paged downloads of base-data tables. Sources maps each type key to a table plus an ORDER
 * BY fragment, and Page appends that to a SELECT with LIMIT and OFFSET. Each public Get method
 * just passes its key to Page. SystemOperServices.CheckDownloadList reads Sources and PageSize to
 * count pages, so both must agree with what clients later request here.
 */
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using System;
using System.Collections.Generic;

namespace JalviNo.Dinner.MobileShop.ClientService.Services
{
    /// <summary>
    /// 基础资料下载，每页 200 行，按主键排序
    /// </summary>
    public class DownloadBaseData : BusinessService, IDownloadBaseData
    {
        /// <summary>
        /// Rows per page for every type. Changing it changes both the paging and the page counts
        /// clients are told to fetch.
        /// </summary>
        public const int PageSize = 200;

        /// <summary>
        /// 资料类型 → 表与排序
        /// </summary>
        public static readonly Dictionary<string, string> Sources = new Dictionary<string, string>
        {
            { "Tables", "dinner_table ORDER BY tableno" },
            { "Dishinfos", "dish ORDER BY dishno, spec" },
            { "Suits", "suit ORDER BY suitno, dishno, spec" },
            { "PayConfig", "pay_config ORDER BY payway" },
            { "TeaFee", "tea_fee ORDER BY typeno" },
            { "publicBehaviors", "public_behavior ORDER BY behaviorno" },
            { "TableType", "table_type ORDER BY typeno" },
            { "ShiBie", "shibie ORDER BY shibieno" },
            { "MaterialSeries", "material_series ORDER BY seriesno" },
            { "PaihaoTypes", "paihao_type ORDER BY typeno" },
            { "Permission", "permission ORDER BY operid, permno" },
        };

        private APIResult Page(string type, Request<DefaultRequest> data)
        {
            // A key missing from Sources throws KeyNotFoundException. A PageIndex below 1 is read
            // as page 1. A PageIndex of 3 gives OFFSET 400, which is rows 401 to 600.
            return Run("下载" + type, db => Ok(db.Query("SELECT * FROM " + Sources[type] + " LIMIT @p0 OFFSET @p1",
                PageSize, (Math.Max(data.PageIndex, 1) - 1) * PageSize)));
        }

        public APIResult GetTables(Request<DefaultRequest> data) { return Page("Tables", data); }
        public APIResult GetDishs(Request<DefaultRequest> data) { return Page("Dishinfos", data); }
        public APIResult GetSuits(Request<DefaultRequest> data) { return Page("Suits", data); }
        public APIResult GetPayConfig(Request<DefaultRequest> data) { return Page("PayConfig", data); }
        public APIResult GetTeaFee(Request<DefaultRequest> data) { return Page("TeaFee", data); }
        public APIResult GetPublicBehaviors(Request<DefaultRequest> data) { return Page("publicBehaviors", data); }
        public APIResult GetTableType(Request<DefaultRequest> data) { return Page("TableType", data); }
        public APIResult GetShiBie(Request<DefaultRequest> data) { return Page("ShiBie", data); }
        public APIResult GetMaterialSeries(Request<DefaultRequest> data) { return Page("MaterialSeries", data); }
        public APIResult GetPaihaoTypes(Request<DefaultRequest> data) { return Page("PaihaoTypes", data); }
        public APIResult GetPermission(Request<DefaultRequest> data) { return Page("Permission", data); }
    }
}
