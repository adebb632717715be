/*
 * Decides the client ID once per process and reports client details to the server. GetClientID
 * asks the GetClientIDProxy handler for a ClientInfo and uses its LockNo as the ID, unless LockNo
 * is empty or equals the literal compared there; in that case it falls back to the GUID kept by
 * LocalDataUtil. It then points SocketClient.LocalFileStatisticsMgr at the server and starts
 * SaveClientInfo, which posts the info in the background and sets TryLast and ServerCode from the
 * reply, so those keep their earlier values until that task finishes.
 */
using System;
using System.Threading.Tasks;
using JalviNo.Dinner.MobileShop.NetworkMiddleware;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Model;
using Newtonsoft.Json;

namespace JalviNo.Dinner.MobileShop.ClientService.Util
{
    public static class GlobalSettings
    {
        public static event GetClientIDHandler GetClientIDProxy = null;

        private static string ClientID
        {
            get;
            set;
        }

        private static object LOCK_ITEM = new object();

        public static String GetClientID()
        {
            // The lock makes concurrent first calls agree on one ID. Once ClientID is set, later
            // calls skip the block and return the cached value.
            lock (LOCK_ITEM)
            {
                if (String.IsNullOrEmpty(ClientID))
                {
                    string localGuid = LocalDataUtil.GetClientKey();
                    ClientInfo clientInfo = null;

                    if (GetClientIDProxy != null)
                    {
                        // With several handlers subscribed, the multicast delegate returns the
                        // last handler's result. No handler, or a null result, leads to an empty
                        // ClientInfo.
                        clientInfo = GetClientIDProxy();
                    }

                    if (clientInfo == null) clientInfo = new ClientInfo();
                    // Guid is always set to the local GUID, even when LockNo becomes the ID.
                    clientInfo.Guid = localGuid;

                    if (!string.IsNullOrEmpty(clientInfo.LockNo) && clientInfo.LockNo != "00000000")
                    {
                        ClientID = clientInfo.LockNo;
                        SocketClient.LocalFileStatisticsMgr.ServerRoot = getServerRoot();
                        SocketClient.LocalFileStatisticsMgr.ClientID = ClientID;
                        SocketClient.LocalFileStatisticsMgr.ClientVersion = clientInfo.ProductVersion;
                        SaveClientInfo(clientInfo);
                        return ClientID;
                    }
                    else
                    {
                        ClientID = localGuid;
                        SocketClient.LocalFileStatisticsMgr.ServerRoot = getServerRoot();
                        SocketClient.LocalFileStatisticsMgr.ClientID = ClientID;
                        SocketClient.LocalFileStatisticsMgr.ClientVersion = clientInfo.ProductVersion;
                        SaveClientInfo(clientInfo);
                    }
                }
            }
            return ClientID;
        }

        /// <summary>
        /// Picks the test or the published server from ClientContext.Config; the first use of
        /// ClientContext downloads that config.
        /// </summary>
        internal static string getServerRoot()
        {
            string url = "";
            if (ClientContext.IsTest)
                url = ClientContext.Config.TestServer.WWW;
            else
                url = ClientContext.Config.PublishServer.WWW;
            return url;
        }

        public static void SaveClientInfo(ClientInfo clientInfo)
        {
            string jsonData = JsonConvert.SerializeObject(clientInfo);
            ClientLogger.Info("SaveClientInfo:" + jsonData);

            // For the product code compared here, TryLast is set at once to one year from now, and
            // the server reply never overwrites it.
            if (clientInfo.ProductCode == "issmsj3")
            {
                TryLast = DateTime.Now.AddYears(1);
            }
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    string root = getServerRoot();
                    string url = root.TrimEnd('/') + "/api/ServerInfo/SaveClientInfo";
                    string result = APIUtil.PostRequest(url, jsonData);
                    if (!string.IsNullOrEmpty(result))
                    {
                        ClientLogger.Info("SaveClientInfo return:" + result);
                        APIResult apiResult = JsonConvert.DeserializeObject<APIResult>(result);
                        if (clientInfo.ProductCode != "issmsj3")
                        {
                            // The reply's Data is read as a tick count: its string form is parsed
                            // as a long and passed to the DateTime(long) constructor.
                            TryLast = new DateTime(long.Parse(apiResult.Data.ToString()));
                        }
                        ServerCode = apiResult.Code;
                    }
                }
                catch (Exception ex)
                {
                    ClientLogger.Info("SaveClientInfo error", ex);
                }
            });
        }

        /// <summary>
        /// 免费版试用截至日期
        /// </summary>
        public static DateTime? TryLast
        {
            get;
            set;
        }

        /// <summary>
        /// 服务端校验码
        /// </summary>
        public static string ServerCode
        {
            get;
            set;
        }

        /// <summary>
        /// 已注册
        /// </summary>
        public static bool IsRegist
        {
            get;
            set;
        }

        public static int RegistPoint
        {
            get;
            set;
        }
    }
}
