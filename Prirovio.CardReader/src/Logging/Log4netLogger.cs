using System;
using log4net;
using log4net.Config;

namespace Prirovio.CardReader.Logging
{
    /// <summary>
    /// Logs through log4net under the given type's name; the appenders come from the log4net
    /// section of the program's App.config.
    /// </summary>
    public class Log4netLogger : ILogger
    {
        private readonly ILog log;

        static Log4netLogger()
        {
            XmlConfigurator.Configure();
        }

        public Log4netLogger(Type type)
        {
            log = LogManager.GetLogger(type);
        }

        public void Info(string message) => log.Info(message);

        public void Error(string message) => log.Error(message);
    }
}
