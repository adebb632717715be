/*
 * Builds a Castle Windsor container from the types in ClientContext.ServiceAssembly and resolves
 * service interfaces from it. InitService must run after ServiceAssembly is set and before any
 * CreateService call, since controllers call CreateService in their constructors. An interface is
 * registered when it extends IBaseBusiness and a type in the assembly implements it while also
 * having IBaseBusiness among its interfaces.
 */
using Castle.Windsor;
using JalviNo.Dinner.MobileShop.NetworkMiddleware.Interface;
using System;
using System.Linq;
using System.Reflection;
using Castle.Core;
using Castle.Windsor.Configuration.Interpreters.XmlProcessor;
using Castle.MicroKernel.Registration;

namespace JalviNo.Dinner.MobileShop.ClientService
{
    /// <summary>
    /// 工厂类
    /// 创建客户端服务
    /// </summary>
    public class ServiceFactory
    {
        /// <summary>
        /// 服务创建容器
        /// </summary>
        private static WindsorContainer windsor = null;
        private static object LOCK_ITEM = new object();
               
        /// <summary>
        /// 初始化服务集
        /// </summary>
        public static void InitService()
        {
            lock (LOCK_ITEM)
            {
                // Only the first successful run builds the container, and later calls return here
                // while windsor is non-null. A failed run resets windsor to null, so the next call
                // tries again.
                if (windsor == null)
                {
                    windsor = new WindsorContainer();
                }
                else
                {
                    return;//防止多次加载
                }

                try
                {
                    ///读取业务服务模块集合
                    Type[] types = ClientContext.ServiceAssembly.GetTypes();

                    ClientLogger.Info("开始注册EPos3业务服务");

                    ///循环业务服务模块
                    foreach (Type t in types)
                    {
                        /// 找到 服务接口
                        Type[] its = t.GetInterfaces();

                        // GetInterfaces includes inherited interfaces, so a class that names only
                        // an interface extending IBaseBusiness still passes this test.
                        if (its.Contains(typeof(IBaseBusiness)))
                        {
                            foreach (Type i in its)
                            {
                                if (i.GetInterfaces().Contains(typeof(IBaseBusiness)))
                                {
                                    ClientLogger.Info("找到EPos3业务接口：" + i.FullName);

                                    try
                                    {
                                        // IBaseBusiness itself is never registered, and the
                                        // transient lifestyle gives a new instance on every
                                        // Resolve. A registration failure is logged and skips only
                                        // this interface.
                                        if (i != typeof(IBaseBusiness))
                                        {
                                            /// 注册服务
                                            windsor.Register(Component.For(i).ImplementedBy(t).LifestyleTransient());
                                            ClientLogger.Info("注册EPos3业务服务成功：" + i.FullName);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        ClientLogger.Info("注册EPos3业务服务失败：" + i.FullName);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ClientLogger.Info("EPos3业务服务初始化失败：" + ClientContext.ServiceAssembly.FullName, ex);
                    windsor = null;
                }
            }
        }

        /// <summary>
        /// 根据接口创建服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T CreateService<T>() where T : class
        {
            try
            {
                // If InitService has not built the container, or T is not registered, the
                // exception is caught and null is returned, so callers must expect null.
                return windsor.Resolve<T>();
            }
            catch (Exception)
            {
                ClientLogger.Info("CreateService Error return null " + typeof(T).FullName);
                return default(T);
            }
        }
    }
}
