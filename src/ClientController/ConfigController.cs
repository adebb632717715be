/*
 * Web API endpoints for device setup and base-data download, each turning query parameters into a
 * Request<DefaultRequest> and handing it to a service resolved from ServiceFactory. The config and
 * registration endpoints also put the client ID from GlobalSettings into the result's Code; the
 * first call to GlobalSettings settles that ID and reports it to the server. DownloadData chooses
 * the download service method from a type name that may carry a page number.
 */
using System;
using System.Web.Http;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.SocketInterface;
using JalviNo.Dinner.MobileShop.ClientService.Util;
using JalviNo.SocketBase;
using Newtonsoft.Json;

namespace JalviNo.Dinner.MobileShop.ClientService.ClientController
{
    public class ConfigController : ApiController, IConfig, ISocketServiceBase
    {
        private ISystemOperServices _systemOperServices = null;
        private IDownloadBaseData _downloadService = null;

        /// <summary>
        /// Services are resolved per controller instance, and CreateService returns null when
        /// InitService has not run or the interface is not registered, so
        /// ServiceFactory.InitService must have run before any controller is built.
        /// </summary>
        public ConfigController()
        {
            _systemOperServices = ServiceFactory.CreateService<ISystemOperServices>();
            _downloadService = ServiceFactory.CreateService<IDownloadBaseData>();
        }

        /// <summary>
        /// 获取配置信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public APIResult GetAppEposConfig()
        {
            
            APIResult aResult = new APIResult();
            aResult.State = true;
            // Code carries the client ID string here rather than a status code.
            aResult.Code = GlobalSettings.GetClientID();
            return aResult;
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [HttpGet]
        public APIResult Regist(string uuid, string name)
        {
            APIResult aResult = new APIResult();
            Request<DefaultRequest> data = new Request<DefaultRequest>() { DeviceId = uuid, DeviceName = name };
            aResult = _systemOperServices.Regist(data);
            // Whatever Code the service returned is overwritten with the client ID after
            // registration.
            aResult.Code = GlobalSettings.GetClientID();
            return aResult;
        }


        [HttpGet]
        public APIResult Login(string uuid, string id, string pwd)
        {
            APIResult aResult = new APIResult();
            Request<DefaultRequest> data = new Request<DefaultRequest>() { DeviceId = uuid };
            data.Data = new DefaultRequest();
            // The credentials travel as a JSON object with id and pwd, serialized into Content,
            // and DeviceId carries the uuid.
            data.Data.Content = JsonConvert.SerializeObject(new { id = id, pwd = pwd });
            aResult = _systemOperServices.Login(data);
            return aResult;
        }

        [HttpGet]
        public APIResult CheckDownloadList(string uuid, string clientCacheVersion)
        {
            APIResult aResult = new APIResult();
            // The device's cache version is passed on as Version, and DeviceId carries the uuid.
            Request<DefaultRequest> data = new Request<DefaultRequest>() { DeviceId = uuid, Version = clientCacheVersion };
            aResult = _systemOperServices.CheckDownloadList(data);
            return aResult;
        }

        [HttpGet]
        public APIResult DownloadData(string uuid, string dataType)
        {
            APIResult aResult = new APIResult();
            // State is preset to true, so a dataType that matches no case returns a successful
            // result with no data.
            aResult.State = true;
            Request<DefaultRequest> data = new Request<DefaultRequest>() { DeviceId = uuid };
            // dataType may have the form Name|page. For "Dishinfos|3" the split gives "Dishinfos"
            // and page 3. For "Dishinfos|x", TryParse fails and the page is reset to 1. A plain
            // "Tables" never enters the branch and uses page 1. Any text after a second pipe is
            // ignored.
            int pageIndex = 1;
            if (dataType.IndexOf("|") >= 0)
            {
                var str = dataType.Split('|');
                if (str.Length > 1)
                {
                    dataType = str[0];
                    if (!int.TryParse(str[1], out pageIndex))
                    {
                        pageIndex = 1;
                    }
                }
            }
            data.PageIndex = pageIndex;
            // Matching is exact and case-sensitive, and each name maps to exactly one download
            // service method.
            switch (dataType)
            {
                case "Tables":
                    aResult = _downloadService.GetTables(data);
                    break;
                case "Dishinfos":
                    aResult = _downloadService.GetDishs(data);
                    break;
                case "Suits":
                    aResult = _downloadService.GetSuits(data);
                    break;
                case "PayConfig":
                    aResult = _downloadService.GetPayConfig(data);
                    break;
                case "TeaFee":
                    aResult = _downloadService.GetTeaFee(data);
                    break;
                case "publicBehaviors":
                    aResult = _downloadService.GetPublicBehaviors(data);
                    break;
                case "TableType":
                    aResult = _downloadService.GetTableType(data);
                    break;
                case "ShiBie":
                    aResult = _downloadService.GetShiBie(data);
                    break;
                case "MaterialSeries":
                    aResult=_downloadService.GetMaterialSeries(data);
                    break;
                case "PaihaoTypes":
                    aResult=_downloadService.GetPaihaoTypes(data);
                    break;
                case "Permission":
                    aResult=_downloadService.GetPermission(data);
                    break;
            }
            return aResult;
        }
    }
}
