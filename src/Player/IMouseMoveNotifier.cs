/*
 * Callback contract through which a panel reports mouse movement to its host.
 */
using System.Windows.Forms;

namespace Player
{
    public interface IMouseMoveNotifier
    {
        void NotifyMouseMove(MouseEventArgs e);
    }
}
