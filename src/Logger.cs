/*
 * Sets up log4net once, in ClientLogger's static constructor, with one UTF-8 file appender that
 * rolls daily and is attached through BasicConfigurator. The Info overloads write at Info level to
 * the logger named Client_log. LogNameFilter makes the appender accept events from that logger
 * name only, so other log4net loggers in the process do not write into this file.
 */
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using System;
using System.Text;

namespace JalviNo.Dinner.MobileShop.ClientService
{
    /// <summary>
    /// 记录类
    /// </summary>
    public static class ClientLogger
    {
        #region 定义

        /// <summary>
        /// 记录日志的实例
        /// </summary>
        internal static ILog global_logger = null;

        #endregion

        #region 方法

        #region 构造函数
        static ClientLogger()
        {
            global_logger = null;
            string clientName = "log";

            RollingFileAppender rollAppenderClient = GetGlobalAppenderDefine("Client", clientName);
            log4net.Config.BasicConfigurator.Configure(rollAppenderClient);

            // The name is "Client_" plus "log", giving "Client_log". It must equal the string
            // passed to LogNameFilter, or every event is denied.
            global_logger = LogManager.GetLogger("Client_" + clientName);
        }
        #endregion

        #region Info
        public static void Info(string message)
        {
            global_logger.Info(message);
        }

        public static void Info(string message, Exception ex)
        {
            global_logger.Info(message, ex);
        }
        #endregion

        #region 获取日志设置
        /// <summary>
        /// Builds and activates the appender. log4net consults the filters in the order they were
        /// added and stops at the first one that answers Accept or Deny. The file is the relative
        /// path EPos30Log\log.log and rolls daily on the yyyyMMdd pattern. Because
        /// PreserveLogFileNameExtension is set, the date stamp goes before the .log extension.
        /// </summary>
        private static RollingFileAppender GetGlobalAppenderDefine(string loggerName, string appenderName)
        {
            RollingFileAppender rollAppender = new RollingFileAppender();
            LogNameFilter filter = new LogNameFilter("Client_log");
            rollAppender.AddFilter(filter);
            log4net.Filter.LevelMatchFilter filter2 = new log4net.Filter.LevelMatchFilter();
            filter2.LevelToMatch = Level.Info;
            rollAppender.AddFilter(filter2);
            log4net.Filter.DenyAllFilter filter3 = new log4net.Filter.DenyAllFilter();
            rollAppender.AddFilter(filter3);
            string name = string.Format("{0}_{1}", loggerName, appenderName);
            rollAppender.Name = name;
            rollAppender.File = @"EPos30Log\" + appenderName + ".log";
            rollAppender.Encoding = Encoding.UTF8;
            rollAppender.PreserveLogFileNameExtension = true;
            rollAppender.AppendToFile = true;
            rollAppender.RollingStyle = RollingFileAppender.RollingMode.Date;
            rollAppender.DatePattern = "yyyyMMdd";
            rollAppender.Layout = new PatternLayout("%date【%thread】-【%logger】 - %message%newline");
            // ActivateOptions has to run after all the properties above are set, because it
            // applies them and opens the file.
            rollAppender.ActivateOptions();

            return rollAppender;
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// 日志过滤类
    /// </summary>
    public class LogNameFilter : log4net.Filter.FilterSkeleton
    {
        string _logName;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="logName"></param>
        public LogNameFilter(string logName)
        {
            this._logName = logName;
        }

        /// <summary>
        /// 决定循环事件的去留
        /// </summary>
        /// <param name="loggingEvent"></param>
        /// <returns></returns>
        public override log4net.Filter.FilterDecision Decide(log4net.Core.LoggingEvent loggingEvent)
        {
            // The comparison is exact and case-sensitive: the event is accepted on a match and
            // denied otherwise.
            if (loggingEvent.LoggerName == _logName)
                return log4net.Filter.FilterDecision.Accept;
            else
                return log4net.Filter.FilterDecision.Deny;
        }
    }
}
