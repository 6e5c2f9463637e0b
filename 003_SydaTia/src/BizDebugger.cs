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

        public static BizDebugger Instance { get; } = new BizDebugger();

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
