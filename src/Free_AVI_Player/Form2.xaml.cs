/*
 * Manages an MKV playlist window. Paths enter the list box by drag and drop, a multi-select file
 * dialog or an M3U file, and can be removed, reordered or saved as M3U. Closing the window is
 * turned into hiding, so one instance and its list live on between showings. The system menu style
 * bit is cleared once the window loads.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;

namespace Free_AVI_Player
{
    public partial class Form2 : Window
    {
        /// <summary>
        /// Index that selects the window style value for GetWindowLong and SetWindowLong;
        /// WS_SYSMENU is the style bit for the title-bar system menu.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        public Form2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rejects the drag unless every path has a .mkv extension, compared case-insensitively
        /// through ToUpperInvariant. A single other file, as in a.mkv plus b.avi, blocks the whole
        /// drop. When the drop is accepted, the event is left unhandled so the default effect
        /// stands.
        /// </summary>
        private void lbPlaylist_DragOver(object sender, DragEventArgs e)
        {
            bool dropEnabled = true;
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                string[] filenames = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                foreach (string filename in filenames)
                {
                    if (Path.GetExtension(filename).ToUpperInvariant() != ".MKV")
                    {
                        dropEnabled = false;
                        break;
                    }
                }
            }
            else
            {
                dropEnabled = false;
            }
            if (!dropEnabled)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void lbPlaylist_Drop(object sender, DragEventArgs e)
        {
            // Adds each path in drop order and skips any string already listed, so drops never
            // duplicate an entry.
            string[] filenames = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            foreach (string filename in filenames)
            {
                if (!lbPlaylist.Items.Contains(filename))
                {
                    lbPlaylist.Items.Add(filename);
                }
            }
        }

        private void lbPlaylist_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Remembers the position before removal so the item that slides into the freed
                // slot is selected next; deleting index 1 of 3 selects what was index 2.
                int thisindex = lbPlaylist.SelectedIndex;
                lbPlaylist.Items.Remove(lbPlaylist.SelectedItem);
                lbPlaylist.SelectedIndex = thisindex;
            }
        }

        private void btnClosePlaylist_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }

        private void btnAddFileToList_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "MKV Videos|*.mkv";
            dlg.Multiselect = true;
            if (dlg.ShowDialog() == true)
            {
                foreach (string filename in dlg.FileNames)
                {
                    if (!lbPlaylist.Items.Contains(filename))
                    {
                        lbPlaylist.Items.Add(filename);
                    }
                }
            }
        }

        private void btnRemoveFileFromList_Click(object sender, RoutedEventArgs e)
        {
            int thisindex = lbPlaylist.SelectedIndex;
            lbPlaylist.Items.Remove(lbPlaylist.SelectedItem);
            lbPlaylist.SelectedIndex = thisindex;
        }

        private void btnMoveUp_Click(object sender, RoutedEventArgs e)
        {
            // -1 means nothing is selected, and 0 is already first.
            if (lbPlaylist.SelectedIndex != -1 && lbPlaylist.SelectedIndex != 0)
            {
                string selectedItem = lbPlaylist.SelectedItem.ToString();
                int thisindex = lbPlaylist.SelectedIndex;
                // Removing the item clears the selection, so the item is reinserted one slot
                // earlier and then reselected; index 3 becomes index 2.
                lbPlaylist.Items.RemoveAt(thisindex);
                lbPlaylist.Items.Insert(thisindex - 1, selectedItem);
                lbPlaylist.SelectedIndex = thisindex - 1;
            }
        }

        private void btnMoveDown_Click(object sender, RoutedEventArgs e)
        {
            // Nothing selected (-1) or already last (Count - 1) means there is nothing to move.
            if (lbPlaylist.SelectedIndex != -1 && lbPlaylist.SelectedIndex != lbPlaylist.Items.Count - 1)
            {
                string selectedItem = lbPlaylist.SelectedItem.ToString();
                int thisindex = lbPlaylist.SelectedIndex;
                lbPlaylist.Items.RemoveAt(thisindex);
                lbPlaylist.Items.Insert(thisindex + 1, selectedItem);
                lbPlaylist.SelectedIndex = thisindex + 1;
            }
        }

        private void btnOpenPlaylist_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = ".m3u";
            dlg.Filter = "Playlist files|*.m3u";
            if (dlg.ShowDialog() == true)
            {
                using (StreamReader myfile = new StreamReader(dlg.FileName))
                {
                    // The first line must be exactly #EXTM3U, or the whole file is rejected with
                    // an error message.
                    if (myfile.ReadLine() != "#EXTM3U")
                    {
                        MessageBox.Show("This is not a standard playlist!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        while (myfile.Peek() != -1)
                        {
                            string line = myfile.ReadLine();
                            // Only the line right after each #EXTINF tag is taken as a path, and
                            // other lines are skipped. This reads back the layout that the save
                            // handler writes.
                            if (line.StartsWith("#EXTINF"))
                            {
                                lbPlaylist.Items.Add(myfile.ReadLine());
                            }
                        }
                    }
                }
            }
        }

        private void btnSavePlaylist_Click(object sender, RoutedEventArgs e)
        {
            // An empty list shows an error and returns before any dialog opens.
            if (lbPlaylist.Items.IsEmpty)
            {
                MessageBox.Show("Nothing to save!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            Microsoft.Win32.SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".m3u";
            dlg.FileName = "Playlist1";
            dlg.Filter = "Playlist files (.m3u)|*.m3u";         
            if (dlg.ShowDialog() == true)
            {
                using (StreamWriter playlist = new StreamWriter(dlg.FileName))
                {
                     playlist.WriteLine("#EXTM3U");
                     // Each entry is written as an #EXTINF: line, then the path, then a blank
                     // line.
                     foreach (string val in lbPlaylist.Items)
                     {
                         playlist.WriteLine("#EXTINF:");
                         playlist.WriteLine(val);
                         playlist.WriteLine("");

                     }
                     playlist.Close();

                }                
                MessageBox.Show("Playlist saved successfully!", "success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        #region custom Controls functions

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged with the left mouse button from any area that raises this
            // event.
            DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists only after the window is loaded. Masking out WS_SYSMENU
            // removes the title-bar system menu and its buttons and keeps the other style bits.
            var hwnd = new WindowInteropHelper(this).Handle;
            var currentWindowStyle = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, currentWindowStyle & ~WS_SYSMENU);
        }

        // Jump to site
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's full address with its default shell handler. Marking the event
            // handled stops the hyperlink from navigating on its own.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        #endregion

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A WPF window that has been closed cannot be shown again, so the close is cancelled
            // and the window is hidden instead.
            e.Cancel = true;
            Hide();
        }


        
    }
}
