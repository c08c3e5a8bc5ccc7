/*
 * Two-level logging contract (information and errors), which Log4netLogger implements through
 * log4net.
 */
namespace Prirovio.CardReader.Logging
{
    public interface ILogger
    {
        void Info(string message);
        void Error(string message);
    }
}
