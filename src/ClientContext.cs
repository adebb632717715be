/*
 * Holds process-wide client settings in static properties. The static constructor runs on first
 * use of ClientContext: it reads IsTest from app settings, then downloads the server configuration
 * from the EposConfigUrl setting, or from a built-in address when that setting is absent, and
 * deserializes it into Config. An empty download throws, so that first access fails with a
 * TypeInitializationException. ServiceAssembly is only stored here, and ServiceFactory reads it.
 */
using Newtonsoft.Json;
using JalviNo.Dinner.MobileShop.ClientMiddleware;
using System;
using System.Reflection;

namespace JalviNo.Dinner.MobileShop.ClientService
{
    /// <summary>
    /// 客户端上下文（客户端信息）
    /// </summary>
    public static class ClientContext
    {
        /// <summary>
        /// 客户端服务反射加载类
        /// </summary>
        static ClientContext()
        {
            // Only the exact lowercase string "true" turns test mode on; a missing setting gives
            // false.
            IsTest = System.Configuration.ConfigurationManager.AppSettings["IsTest"] == "true";

            if (Config == null)
            {
                string serverConfigStr = APIUtil.GetRequest(System.Configuration.ConfigurationManager.AppSettings["EposConfigUrl"] ?? "https://user.epos-config.example/epos.json");
                if (string.IsNullOrEmpty(serverConfigStr))
                {
                    throw new Exception("助手联网异常，无法获取线上配置");
                }
                ClientLogger.Info("epos.json : " + serverConfigStr);
                Config = JsonConvert.DeserializeObject<ServerConfig>(serverConfigStr);
            }
        }

        public static ServerConfig Config
        {
            get;
            set;
        }

        public static bool IsTest
        {
            get;
            set;
        }

        public static Assembly ServiceAssembly
        {
            get;
            set;
        }
    }

    public class ClientServiceHandler 
    {
        public static Assembly GetExecuteAssembly()
        {
            return  Assembly.GetExecutingAssembly();
        }
    }
}
