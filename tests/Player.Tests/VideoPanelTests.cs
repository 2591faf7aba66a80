/*
 * Checks that a VideoPanel forwards mouse moves only to the host most recently passed to
 * SetNotifyHost. Moves are simulated by reflection, and a recording host keeps each event for the
 * assertions.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Player;
using Xunit;

namespace Player.Tests
{
    public class VideoPanelTests
    {
        private class Host : IMouseMoveNotifier
        {
            /// <summary>
            /// Holds every received event in arrival order.
            /// </summary>
            public List<MouseEventArgs> Moves = new List<MouseEventArgs>();

            public void NotifyMouseMove(MouseEventArgs e)
            {
                Moves.Add(e);
            }
        }

        private static void Move(VideoPanel panel, int x, int y)
        {
            // OnMouseMove is protected, so it is reached by reflection; Invoke dispatches
            // virtually, so the panel's own override runs.
            MethodInfo onMouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic);
            onMouseMove.Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.None, 0, x, y, 0) });
        }

        [Fact]
        public void MouseMoveReachesOnlyTheCurrentHost()
        {
            using (VideoPanel panel = new VideoPanel())
            {
                // A move before any host is set must not throw.
                Move(panel, 1, 1);

                Host first = new Host();
                panel.SetNotifyHost(first);
                Move(panel, 12, 34);

                Assert.Single(first.Moves);
                Assert.Equal(12, first.Moves[0].X);
                Assert.Equal(34, first.Moves[0].Y);

                Host second = new Host();
                panel.SetNotifyHost(second);
                Move(panel, 5, 6);

                // Still one entry shows the replaced host no longer receives events.
                Assert.Single(first.Moves);
                Assert.Single(second.Moves);
                Assert.Equal(5, second.Moves[0].X);
            }
        }
    }
}
