using System.Windows.Threading;

namespace Evravel.ViewUtils
{
    /// <summary>
    /// Lets a long job on the UI thread keep the window responsive. It needs only the dispatcher,
    /// so it does not derive from Application.
    /// </summary>
    public static class WpfApplication
    {
        /// <summary>
        /// Pushes a nested frame that ends when a Background-priority callback runs, so queued work
        /// of higher priority, such as input and rendering, is processed first.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();

            DispatcherOperation oper = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);

            Dispatcher.PushFrame(frame);

            if (oper.Status != DispatcherOperationStatus.Completed)
            {
                oper.Abort();
            }
        }

        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);

        private static object ExitFrame(object state)
        {
            DispatcherFrame frame = state as DispatcherFrame;

            frame.Continue = false;

            return null;
        }
    }
}
