// Stand-in for the Xbox 360 .NET Compact Framework call Thread.SetProcessorAffinity (desktop has no such call).
namespace System.Threading
{
    /// <summary>
    /// Thread.SetProcessorAffinity, an Xbox-only call, which does nothing on the desktop.
    /// </summary>
    public static class ThreadAffinityExtensions
    {
        public static void SetProcessorAffinity(this Thread thread, params int[] hardwareThreads)
        {
        }
    }
}
