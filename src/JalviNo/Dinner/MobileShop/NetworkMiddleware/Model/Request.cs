/*
 * Request wraps any payload T with the calling device's id, name and version plus a page index.
 * The system and download services pair it with DefaultRequest, a single Content string.
 * ClientInfo is what a GetClientIDHandler delegate returns.
 */
namespace JalviNo.Dinner.MobileShop.NetworkMiddleware.Model
{
    /// <summary>
    /// 设备请求
    /// </summary>
    public class Request<T>
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string Version { get; set; }
        public int PageIndex { get; set; }
        public T Data { get; set; }
    }

    public class DefaultRequest
    {
        public string Content { get; set; }
    }

    /// <summary>
    /// 客户端信息
    /// </summary>
    public class ClientInfo
    {
        public string Guid { get; set; }
        public string LockNo { get; set; }
        public string ProductCode { get; set; }
        public string ProductVersion { get; set; }
    }
}
