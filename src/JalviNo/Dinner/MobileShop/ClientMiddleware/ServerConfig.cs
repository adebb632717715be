/*
 * Holds the two server addresses from the online configuration, one for testing and one for
 * publishing, each as a single WWW string.
 */
namespace JalviNo.Dinner.MobileShop.ClientMiddleware
{
    /// <summary>
    /// 线上配置（epos.json）
    /// </summary>
    public class ServerConfig
    {
        public ServerAddress TestServer { get; set; }
        public ServerAddress PublishServer { get; set; }
    }

    public class ServerAddress
    {
        public string WWW { get; set; }
    }
}
