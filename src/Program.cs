/*
 * Starts the client service as a self-hosted ASP.NET Web API. Main reads the ListenUrl app
 * setting, and StartServer sets ClientContext.ServiceAssembly, calls ServiceFactory.InitService
 * and opens a listener routing api/{controller}/{action}. The main thread then sleeps forever so
 * the process keeps serving.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Web.Http;
using System.Web.Http.SelfHost;

namespace JalviNo.Dinner.MobileShop.ClientService
{
    /// <summary>
    /// 客户端服务启动
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
            string url = ConfigurationManager.AppSettings["ListenUrl"];
            using (HttpSelfHostServer server = StartServer(url))
            {
                ClientLogger.Info("客户端服务已启动，监听：" + url);
                Console.WriteLine("客户端服务已启动，监听：" + url);
                // Sleeping without end keeps the server open for the life of the process.
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// 注册业务服务并在 url 上打开 Web API
        /// </summary>
        public static HttpSelfHostServer StartServer(string url)
        {
            ClientContext.ServiceAssembly = ClientServiceHandler.GetExecuteAssembly();
            ServiceFactory.InitService();

            // The loop header has no bound. The exception filter below retries only on attempts 1
            // and 2, so a third failure, or any failure other than an inner
            // NullReferenceException, propagates to the caller.
            for (int attempt = 1; ; attempt++)
            {
                //每次打开用新的配置：沿用失败那次的配置，新服务器对每个请求都返回 500
                HttpSelfHostConfiguration config = new HttpSelfHostConfiguration(url);
                config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}");
                HttpSelfHostServer server = new HttpSelfHostServer(config);
                try
                {
                    server.OpenAsync().Wait();
                    return server;
                }
                catch (AggregateException ex) when (attempt < 3 && ex.InnerException is NullReferenceException)
                {
                    //Mono 的 SelfHost 偶尔在打开监听时抛出空引用，重新打开
                    ClientLogger.Info("打开监听失败，重试：" + url, ex);
                    // The failed server is closed and disposed before the loop builds a new
                    // configuration and server for the next attempt.
                    server.CloseAsync().Wait();
                    server.Dispose();
                }
            }
        }
    }
}
