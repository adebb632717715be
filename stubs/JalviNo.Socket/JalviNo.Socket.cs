// 替身：代替餐厅端与云端的 Socket 通讯库（JalviNo.Socket），只含本程序用到的成员，通讯通道本身不重建。
namespace JalviNo.SocketBase
{
    /// <summary>
    /// Socket 服务标记接口
    /// </summary>
    public interface ISocketServiceBase
    {
    }
}

namespace JalviNo.SocketClient
{
    /// <summary>
    /// 本地统计信息（服务器地址、客户端ID、版本）
    /// </summary>
    public static class LocalFileStatisticsMgr
    {
        public static string ServerRoot { get; set; }
        public static string ClientID { get; set; }
        public static string ClientVersion { get; set; }
    }
}

namespace JalviNo.SocketClient.RequestMiddle
{
    /// <summary>
    /// 云端转发的请求
    /// </summary>
    public class RequestBase<T>
    {
        public T Data { get; set; }
        public string siss_uuid { get; set; }
        public string siss_tno { get; set; }
        public string sxid { get; set; }
        public string phoneno { get; set; }
        public string reserveId { get; set; }
    }
}
