/*
 * Keeps a per-installation client key. The first call writes a new GUID to config/ck.bin under the
 * application base directory, and later calls, including calls after a restart, return the file's
 * text. GlobalSettings uses this key as the fallback client ID.
 */
using System;
using System.IO;

namespace JalviNo.Dinner.MobileShop.ClientService.Util
{
    public class LocalDataUtil
    {
        private static object LOCK_ITEM = new object();

        public static string GetClientKey()
        {
            // The lock keeps two threads in this process from each creating and writing a
            // different GUID.
            lock (LOCK_ITEM)
            {
                string ckFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config/ck.bin");
                if (!File.Exists(ckFile))
                {
                    //创建配置路径
                    CreateConfigPath();
                    String guid = Guid.NewGuid().ToString();
                    File.WriteAllText(ckFile, guid);
                    return guid;
                }
                else
                {
                    String guid = File.ReadAllText(ckFile);
                    return guid;
                }
            }
        }

        private static void CreateConfigPath()
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config");
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }
        }
    }
}
