/*
 * Gives the client one shared logging entry point and an object-to-text helper.
 * MobileCofingContext.Current is a single static instance whose WriteLog passes each message
 * straight to ClientLogger.Info. ToStr turns any value into text.
 */
using JalviNo.Dinner.MobileShop.ClientService;
using Newtonsoft.Json;

namespace JalviNo.Dinner.MobileShop.ClientMiddleware.Common
{
    /// <summary>
    /// 移动端上下文（日志）
    /// </summary>
    public class MobileCofingContext
    {
        public static readonly MobileCofingContext Current = new MobileCofingContext();

        public void WriteLog(string message)
        {
            ClientLogger.Info(message);
        }
    }

    public static class ObjectExtensions
    {
        /// <summary>
        /// 转字符串：null 为空串，字符串原样，其他对象转 JSON
        /// </summary>
        public static string ToStr(this object obj)
        {
            if (obj == null) return "";
            // Strings come back as they are, without JSON quotes: "abc" stays abc, 5 gives 5 and a
            // list of 1 and 2 gives [1,2].
            return obj as string ?? JsonConvert.SerializeObject(obj);
        }
    }
}
