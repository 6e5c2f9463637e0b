using SydaTia.ServiceLogic;
using System.Collections.Generic;
using System.Linq;

namespace SydaTia
{
    /// <summary>
    /// Windows that receive the SDK's call-out and H.323 pairing callbacks (fanned out in App.InitSDK).
    /// Callbacks come on SDK threads, registration on the UI thread.
    /// </summary>
    public class CallbackRegister
    {
        private static CallbackRegister _instance = new CallbackRegister();

        public static CallbackRegister Instance { get { return _instance; } }

        private readonly List<ICallbackNotificator> receivers = new List<ICallbackNotificator>();

        /// <summary>
        /// A snapshot, safe to enumerate while others register.
        /// </summary>
        public IEnumerable<ICallbackNotificator> Receivers
        {
            get
            {
                lock (receivers)
                {
                    return receivers.ToList();
                }
            }
        }

        public void Register(ICallbackNotificator receiver)
        {
            lock (receivers)
            {
                if (!receivers.Contains(receiver))
                {
                    receivers.Add(receiver);
                }
            }
        }

        public void UnRegister(ICallbackNotificator receiver)
        {
            lock (receivers)
            {
                receivers.Remove(receiver);
            }
        }
    }
}
