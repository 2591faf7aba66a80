/*
 * A double-buffered Windows Forms control that forwards each mouse move, after base handling, to
 * the host set through SetNotifyHost.
 */
using System.Windows.Forms;

namespace Player
{
    public sealed class VideoPanel : Control
    {
        private IMouseMoveNotifier host;

        public VideoPanel()
        {
            DoubleBuffered = true;

        }

        public void SetNotifyHost(IMouseMoveNotifier notifyHost)
        {
            host = notifyHost;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Until a host is set, moves go unforwarded.
            if (host != null)
            {
                host.NotifyMouseMove(e);
            }
        }
    }
}
