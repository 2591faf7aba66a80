/*
 * Builds a window with a black video panel filling it and an Open button beneath, and registers
 * itself with the panel as the notify host. Reported mouse positions, or the chosen file's name,
 * are written into the title bar.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Player;

namespace VideoPanelExample
{
    public class ExampleForm : Form, IMouseMoveNotifier
    {
        public ExampleForm()
        {
            Text = "Player example";

            VideoPanel panel = new VideoPanel();
            panel.BackColor = Color.Black;
            panel.Dock = DockStyle.Fill;
            // Passing this form as host is what lets the panel call NotifyMouseMove.
            panel.SetNotifyHost(this);

            Button btnOpen = new Button();
            btnOpen.Text = "Open";
            btnOpen.Dock = DockStyle.Bottom;
            btnOpen.Click += new EventHandler(btnOpen_Click);

            // The panel is added before the button because later-added controls are docked first,
            // so the button claims the bottom strip and the panel fills the rest.
            Controls.Add(panel);
            Controls.Add(btnOpen);
        }

        public void NotifyMouseMove(MouseEventArgs e)
        {
            // For a move at (12, 34) the title becomes "Player example - 12, 34", replacing any
            // file name shown there.
            Text = "Player example - " + e.X + ", " + e.Y;
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Features.VideoFileFilter;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Path.GetExtension keeps the leading dot and gives an empty string when there is
                // no extension; lower-casing lets "Clip.MP4" match the same entry as "clip.mp4".
                if (Features.ValidVideoFilesExtension.Contains(Path.GetExtension(dialog.FileName).ToLowerInvariant()))
                {
                    Text = Path.GetFileName(dialog.FileName);
                }
                else
                {
                    Text = "Not a video file";
                }
            }
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new ExampleForm());
        }
    }
}
