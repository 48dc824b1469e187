using Android.Content;
using Android.OS;

namespace SeldeMex
{
    /// <summary>
    /// Holds at most one partial wake lock, which keeps the CPU running with the screen off until
    /// Release is called.
    /// </summary>
    public class CpuWakeLock
    {
        PowerManager.WakeLock woLock;

        public CpuWakeLock()
        {
        }

        public CpuWakeLock(Context context)
        {
            using (PowerManager pm = PowerManager.FromContext(context))
            {
                woLock = pm.NewWakeLock(WakeLockFlags.Partial, "SOLMENIXWakeLockTag");
                woLock.Acquire();
            }

        }

        /// <summary>
        /// Does nothing while a lock is held, so one Release always balances it.
        /// </summary>
        public void Acquire(Context context)
        {
            if (woLock == null)
            {
                using (PowerManager pm = PowerManager.FromContext(context))
                {
                    woLock = pm.NewWakeLock(WakeLockFlags.Partial, "SOLMENIXWakeLockTag");
                    woLock.Acquire();
                }
            }


        }

        public void Release()
        {
            if (woLock != null)
            {
                woLock.Release();
                // Cleared so a second Release does nothing.
                woLock = null;
            }
        }
    }
}
