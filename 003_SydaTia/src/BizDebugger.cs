using NLog;
using System.Diagnostics;

namespace SydaTia
{
    /// <summary>
    /// Step trace logger: logs context, message and the time elapsed since the instance was made.
    /// </summary>
    public class BizDebugger
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private static BizDebugger _instance = new BizDebugger();

        public static BizDebugger Instance { get { return _instance; } }

        private readonly string context;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public BizDebugger() : this(string.Empty)
        {
        }

        public BizDebugger(string context)
        {
            this.context = context;
        }

        public void Debug(string message)
        {
            logger.Debug("{0} {1} ({2} ms)", context, message, stopwatch.ElapsedMilliseconds);
        }
    }
}
