using SydaTia.Service;

namespace SydaTia
{
    /// <summary>
    /// UI-side error; the message is a resource key (or text) shown by App.HandleException.
    /// </summary>
    public class RalbeVikUIException : RalbeVikException
    {
        public RalbeVikUIException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// UI-side business error; the message is a resource key (or text) shown by App.HandleException.
    /// </summary>
    public class RalbeVikUIBizException : RalbeVikException
    {
        public RalbeVikUIBizException(string message) : base(message)
        {
        }
    }
}
