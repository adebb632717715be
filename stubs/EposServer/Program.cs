// 替身：代替线上配置/用户服务器。只回答本程序调用的两个地址，不发放试用期或授权。
using System;
using System.IO;
using System.Net;
using System.Text;

string root = args.Length > 0 ? args[0] : "http://127.0.0.1:18600/";
HttpListener listener = new HttpListener();
listener.Prefixes.Add(root);
listener.Start();
Console.WriteLine("EposServer 替身监听：" + root);
while (true)
{
    HttpListenerContext context = listener.GetContext();
    try
    {
        string path = context.Request.Url.AbsolutePath;
        string answer;
        if (path == "/epos.json")
        {
            // Both TestServer and PublishServer get this listener's own root as WWW, so a client
            // that follows either address reaches this same stub.
            string www = root.TrimEnd('/');
            answer = "{\"TestServer\":{\"WWW\":\"" + www + "\"},\"PublishServer\":{\"WWW\":\"" + www + "\"}}";
        }
        else if (path == "/api/ServerInfo/SaveClientInfo" && context.Request.HttpMethod == "POST")
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            Console.WriteLine("SaveClientInfo: " + body);
            answer = "{\"State\":false,\"Msg\":\"no licence\",\"Code\":\"\",\"Data\":\"" + DateTime.Now.Ticks + "\"}";
        }
        else
        {
            context.Response.StatusCode = 404;
            answer = "{}";
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
    catch (Exception ex)
    {
        Console.WriteLine("请求失败：" + ex.Message);
    }
}
