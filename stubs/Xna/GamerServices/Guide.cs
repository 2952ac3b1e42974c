// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.GamerServices): the system guide (trial state, sign-in, marketplace, storage selector).
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// System guide: the game is unpaid (trial), sign-in and marketplace show nothing, and the storage
    /// selector picks the one device at once.
    /// </summary>
    public static class Guide
    {
        static Guide()
        {
            IsTrialMode = true;
        }

        /// <summary>True (unpaid); only a test sets it otherwise.</summary>
        public static bool IsTrialMode { get; internal set; }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Completes at once: the callback runs on the calling thread before this returns.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            var result = new SelectorResult(new StorageDevice(), state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((SelectorResult)result).Device;
        }

        /// <summary>
        /// Completed result of the storage selector, carrying the chosen device.
        /// </summary>
        private class SelectorResult : IAsyncResult
        {
            private ManualResetEvent m_waitHandle;

            public SelectorResult(StorageDevice device, object state)
            {
                Device = device;
                AsyncState = state;
            }

            public StorageDevice Device { get; private set; }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    if (m_waitHandle == null)
                    {
                        m_waitHandle = new ManualResetEvent(true);
                    }
                    return m_waitHandle;
                }
            }

            public bool CompletedSynchronously
            {
                get { return true; }
            }

            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }
}
