/*
 * Wraps WebClient for the client's HTTP calls: GetRequest downloads a URL as UTF-8 text, and
 * PostRequest sends a UTF-8 JSON body and decodes the reply as UTF-8. Both log the URL and the
 * exception and return null on any failure, so callers test the result for null or empty instead
 * of catching exceptions.
 */
using System;
using System.Text;

namespace JalviNo.Dinner.MobileShop.ClientService
{
    public class APIUtil
    {
        public static string GetRequest(string url)
        {
            // Stays null if the download throws, which is how a failure reaches the caller.
            string result = null;

            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                client.Encoding = Encoding.UTF8;
                result = client.DownloadString(url);
            }
            catch (Exception ex)
            {
                ClientLogger.Info("GetRequestError:" + url);
                ClientLogger.Info(ex.Message, ex);
            }
            return result;
        }

        public static string PostRequest(string url,String data)
        {
            string result = null;
            try
            {
                byte[] postData = Encoding.UTF8.GetBytes(data);
                System.Net.WebClient client = new System.Net.WebClient();
                client.Headers.Add("Content-Type", "application/json");
                client.Headers.Add("ContentLength", postData.Length.ToString());
                byte[] resData = client.UploadData(url, "POST", postData);
                result = Encoding.UTF8.GetString(resData);
            }
            catch (Exception ex)
            {
                ClientLogger.Info("GetRequestError:" + url);
                ClientLogger.Info(ex.Message, ex);
            }
            return result;
        }
    }
}
