/*
 * Processes pending dispatcher work above Background priority, then returns, by pushing a nested
 * frame that an ExitFrame callback queued at Background priority ends.
 */
using System.Windows;
using System.Windows.Threading;

namespace MelsaLix
{
    public class WpfApplication : Application
    {
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperation exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);
            Dispatcher.PushFrame(frame);
            // If the frame ended before the callback ran, it is aborted so it never runs later.
            if (exitOperation.Status != DispatcherOperationStatus.Completed)
            {
                exitOperation.Abort();
            }
        }
        private static object ExitFrame(object state)
        {
            DispatcherFrame frame = state as DispatcherFrame;
            frame.Continue = false;
            return null;
        }
        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);
    }
}
