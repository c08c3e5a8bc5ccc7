using System;
using System.IO;

namespace Prirovio.Veldevex.VeldevexReaders
{
    /// <summary>
    /// Appends the frames a reader exchanges, one line each with its time, to ReaderLog.txt beside
    /// the program. A log that cannot be written is skipped, so the card job goes on.
    /// </summary>
    public class LogToFile
    {
        private static readonly object mLock = new object();

        public void WriteToFile(string Text)
        {
            try
            {
                lock (mLock)
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReaderLog.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + Text + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
