using System.Windows;
using System.Windows.Threading;

namespace Valletra.WPF.Windows
{
    public class ApplicationBase : Application
    {
        /// <summary>
        /// Runs every queued dispatcher operation down to background priority, then returns.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate(object f)
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
