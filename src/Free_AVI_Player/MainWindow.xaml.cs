/*
 * Plays video files listed in a separate playlist window through a WPF MediaElement, driven by
 * buttons, a context menu, mouse gestures and keys. A path from App.mArgs, or the files picked in
 * an open dialog, go into Playlist.lbPlaylist. StartOperations loads the selected entry into
 * meMainScreen and starts it. MediaOpened then sizes the window to the video and starts seekTimer,
 * which mirrors the playback position into sldProgress and the title once a second. MediaEnded
 * stops playback and picks the next entry in order or at random. The handlers share the flags
 * Is_Playing, Is_Reached_To_End, isDragging and fullScreen, and reposition the playlist to sit 15
 * px right of the window whenever the window moves or resizes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;

namespace Free_AVI_Player
{
    public partial class MainWindow
    {
        /// <summary>
        /// Returns the system double-click interval in milliseconds; timeClick uses it as its
        /// interval.
        /// </summary>
        [DllImport("user32.dll")]
        static extern uint GetDoubleClickTime();

        /// <summary>
        /// The selected file's name followed by " - "; seekTimer_Tick appends the position and
        /// duration to it to build the title.
        /// </summary>
        string Global_File_Name;
        int Total_Tracks;

        /// <summary>
        /// Second window holding the playlist list box; it is created with this window and closed
        /// in Window_Closing_1.
        /// </summary>
        Form2 Playlist = new Form2();

        DispatcherTimer seekTimer = new DispatcherTimer();
        DispatcherTimer ControlTimer = new DispatcherTimer();
        /// <summary>
        /// One-shot timer: the first click on the video enables it, and a second click while it is
        /// still enabled counts as a double-click. Because AutoReset is false, Enabled turns false
        /// again once the double-click interval has elapsed.
        /// </summary>
        System.Timers.Timer timeClick = new System.Timers.Timer(GetDoubleClickTime()) { AutoReset = false };

        /// <summary>
        /// Set while the seek thumb is being dragged, so seekTimer_Tick does not pull the thumb
        /// back to the playback position.
        /// </summary>
        bool isDragging = false;
        bool Is_Reached_To_End = false;
        bool Stop_Was_Pressed = false;
        public bool Is_Double_Clicked = false;
        public bool Is_Playing = false;
        bool fullScreen = false;
        double currentposition = 0;

        #region WindowOperations

        public MainWindow()
        {
            InitializeComponent();

            string[] Arguments = App.mArgs;

            seekTimer.Tick += new EventHandler(seekTimer_Tick);

            // Both behaviours must be Manual for the Play, Pause and Stop calls in this class to
            // control the MediaElement.
            meMainScreen.UnloadedBehavior = MediaState.Manual;
            meMainScreen.LoadedBehavior = MediaState.Manual;

            seekTimer.Interval = TimeSpan.FromSeconds(1);

            Playlist.lbPlaylist.MouseDoubleClick += new MouseButtonEventHandler(lbPlaylist_MouseDoubleClick);

            ControlTimer.Tick += new EventHandler(ControlTimer_Tick);
            ControlTimer.Interval = TimeSpan.FromSeconds(5);

            ControlPanel.Visibility = Visibility.Collapsed;
            Playlist.Visibility = Visibility.Hidden;

            // ControlTimer keeps ticking for the window's lifetime. Each tick collapses the
            // control panel that mouse movement shows.
            ControlTimer.Start();

            try
            {
                // A first argument other than the literal "Stopped" is treated as a file to play.
                // If App.mArgs has no element, indexing throws, the catch swallows it, and the
                // window opens with an empty playlist.
                if (Arguments[0] != "Stopped")
                {
                    Playlist.lbPlaylist.Items.Add(Arguments[0]);
                    Playlist.lbPlaylist.SelectedIndex = 0;

                    // The string overload does not refresh Total_Tracks or clear
                    // Is_Reached_To_End.
                    StartOperations(Arguments[0]);
                }
            }
            catch (Exception) { }
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            Playlist.Left = Left + this.Width + 15;
            Playlist.Top = Top;
        }

        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Playlist.Close();

            // Ends the process with exit code 0 as soon as the main window starts closing, so the
            // close is not cancelled and no code after it runs.
            Environment.Exit(0);
        }

        private void Window_LocationChanged_1(object sender, EventArgs e)
        {
            Playlist.Left = Left + this.Width + 15;
            Playlist.Top = Top;
        }
        #endregion

        #region Timer_Ticks

        private void ControlTimer_Tick(object sender, EventArgs e)
        {
            ControlPanel.Visibility = Visibility.Collapsed;
        }

        private void seekTimer_Tick(object sender, EventArgs e)
        {
            // While the thumb is held, neither the slider nor the title is updated. The slider
            // resumes following playback once seekBar_DragCompleted clears the flag.
            if (!isDragging)
            {
                try
                {
                    // The slider's Value and Maximum are both in seconds, so the thumb's position
                    // is the fraction of the video played.
                    sldProgress.Value = meMainScreen.Position.TotalSeconds;
                    currentposition = sldProgress.Value;

                    // Builds a title such as "clip.mkv - 00:01:05/01:30:00". If NaturalDuration
                    // has no TimeSpan yet, reading it throws, and the catch leaves the previous
                    // title in place.
                    Title = Global_File_Name
                        + String.Format("{0:00}", meMainScreen.Position.Hours) + ":"
                        + String.Format("{0:00}", meMainScreen.Position.Minutes) + ":"
                        + String.Format("{0:00}", meMainScreen.Position.Seconds) + "/"
                        + String.Format("{0:00}", meMainScreen.NaturalDuration.TimeSpan.Hours) + ":"
                        + String.Format("{0:00}", meMainScreen.NaturalDuration.TimeSpan.Minutes) + ":"
                        + String.Format("{0:00}", meMainScreen.NaturalDuration.TimeSpan.Seconds);
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region Media_Operations

        private void meMainScreen_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Sets the seek slider's range to the video's length. For example, a 90-minute video
            // gives a Maximum of 5400.
            sldProgress.Maximum = meMainScreen.NaturalDuration.TimeSpan.TotalSeconds;

            seekTimer.Start();

            // Resizing to the video's native size raises Window_SizeChanged_1, which stretches
            // meMainScreen to the new window size.
            this.Width = meMainScreen.NaturalVideoWidth;
            this.Height = meMainScreen.NaturalVideoHeight;

            Playlist.Left = Left + this.Width + 15;
            Playlist.Top = Top;
        }

        private void meMainScreen_MediaEnded(object sender, RoutedEventArgs e)
        {
            imgBackground.Visibility = Visibility.Visible;

            // StopOperations unchecks the play button, which also runs btnPlayPause_Unchecked.
            StopOperations();

            // Is_Reached_To_End is set when the last track of the list ends without shuffle, and
            // StartOperations clears it. If Play replays that track, its end clears it instead of
            // advancing.
            if (Is_Reached_To_End)
            {
                Is_Reached_To_End = false;
            }
            else if (btnShuffle.IsChecked == false && Playlist.lbPlaylist.SelectedIndex < Playlist.lbPlaylist.Items.Count - 1)
            {
                // Moves to the next entry when one exists. For example, with 3 entries, index 1
                // becomes 2 and the last track is started.
                Playlist.lbPlaylist.SelectedIndex++;
                StartOperations();
            }
            else if (btnShuffle.IsChecked == false && Playlist.lbPlaylist.SelectedIndex == Playlist.lbPlaylist.Items.Count - 1)
            {
                Is_Reached_To_End = true;
            }
            else if (btnShuffle.IsChecked == true)
            {
                Random rand = new Random();
                // Next(0, Count) returns an index from 0 to Count - 1, so shuffle may pick the
                // track that just ended. A new Random is created on every call.
                int dice = rand.Next(0, Playlist.lbPlaylist.Items.Count);

                Playlist.lbPlaylist.SelectedIndex = dice;
                StartOperations();
            }
        }
        #endregion

        #region ControlPanel_Operations
        private void btnPlayPause_Checked(object sender, RoutedEventArgs e)
        {
            if (Playlist.lbPlaylist.Items.IsEmpty)
            {
                // With nothing queued, pressing Play opens a file picker instead of playing.
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "MKV Videos|*.mkv";
                dialog.Multiselect = true;
                if (dialog.ShowDialog() == true)
                {
                    Playlist.lbPlaylist.Items.Clear();

                    foreach (string item in dialog.FileNames)
                    {
                        // Skips a file already in the list. Because the list was just cleared,
                        // only duplicates within the same selection are dropped.
                        if (!Playlist.lbPlaylist.Items.Contains(item))
                        {
                            Playlist.lbPlaylist.Items.Add(item);
                            ++Total_Tracks;
                        }
                    }

                    Playlist.lbPlaylist.SelectedIndex = 0;
                    imgBackground.Visibility = Visibility.Hidden;
                    // StartOperations sets IsChecked to true, but the button is already checked,
                    // so this handler is not raised again.
                    StartOperations();
                    return;
                }

                // Restores the button to unchecked after a cancelled dialog. This raises
                // btnPlayPause_Unchecked, which pauses the empty player.
                btnPlayPause.IsChecked = false;
                return;
            }

            imgBackground.Visibility = Visibility.Hidden;

            meMainScreen.Play();
        }

        private void btnPlayPause_Unchecked(object sender, RoutedEventArgs e)
        {
            meMainScreen.Pause();
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "MKV Videos|*.mkv";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == true)
            {
                // Opening files replaces the whole playlist rather than appending to it.
                Playlist.lbPlaylist.Items.Clear();

                foreach (string item in dialog.FileNames)
                {
                    if (!Playlist.lbPlaylist.Items.Contains(item))
                    {
                        Playlist.lbPlaylist.Items.Add(item);
                        // This count only lasts until StartOperations, whose call to
                        // How_Many_Tracks sets Total_Tracks to the list's item count.
                        ++Total_Tracks;
                    }
                }

                Playlist.lbPlaylist.SelectedIndex = 0;
                StartOperations();
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            StopOperations();

            Stop_Was_Pressed = true;
        }

        public void StopOperations()
        {
            // Stop rewinds the media to the start. Setting IsChecked to false below raises the
            // Unchecked handler, which also calls Pause.
            meMainScreen.Stop();

            Is_Playing = false;
            Title = "Free MKV Player";
            sldProgress.Value = 0;
            btnPlayPause.IsChecked = false;
        }

        public void StartOperations()
        {
            // Reads SelectedItem. With no selection it is null and ToString throws, which is why
            // the Next and Previous callers wrap the call in try/catch.
            meMainScreen.Source = new Uri(Playlist.lbPlaylist.SelectedItem.ToString(), UriKind.RelativeOrAbsolute);
            Global_File_Name = Path.GetFileName(Playlist.lbPlaylist.SelectedItem.ToString()) + " - ";

            // Applies the current slider volume before playing, so the new source starts at that
            // level.
            meMainScreen.Volume = sldVolume.Value;
            meMainScreen.Play();

            Is_Playing = true;
            Is_Reached_To_End = false;
            // If the button was unchecked, this raises btnPlayPause_Checked, which hides the
            // background image and calls Play a second time.
            btnPlayPause.IsChecked = true;

            How_Many_Tracks();
        }

        public void StartOperations(string str)
        {
            meMainScreen.Source = new Uri(str, UriKind.RelativeOrAbsolute);
            Global_File_Name = Path.GetFileName(str) + " - ";
            // Sets the title at once, because seekTimer only takes over after MediaOpened.
            Title = "Free MKV Player - " + Global_File_Name;

            meMainScreen.Volume = sldVolume.Value;
            meMainScreen.Play();

            Is_Playing = true;
            btnPlayPause.IsChecked = true;
        }

        private void sldProgress_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                // Steps 5 seconds. RangeBase clamps Value to the slider's Minimum and Maximum, so
                // a step past either end stops at that end.
                sldProgress.Value += 5;

                // The int cast truncates the seconds before seeking. For example, a value of 62.7
                // seeks to 62 s.
                meMainScreen.Position = new TimeSpan(0, 0, 0, (int)sldProgress.Value);
            }
            if (e.Delta < 0)
            {
                sldProgress.Value -= 5;

                meMainScreen.Position = new TimeSpan(0, 0, 0, (int)sldProgress.Value);
            }
        }

        private void sldVolume_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                // A wheel turn over the volume slider first unmutes the player and unchecks the
                // mute button.
                meMainScreen.IsMuted = false;
                btnMute.IsChecked = false;
                // Each notch changes the volume by 0.025, so covering MediaElement's 0 to 1 range
                // takes 40 notches.
                sldVolume.Value += 0.025;
                meMainScreen.Volume = sldVolume.Value;
            }
            if (e.Delta < 0)
            {
                meMainScreen.IsMuted = false;
                btnMute.IsChecked = false;
                sldVolume.Value -= 0.025;
                meMainScreen.Volume = sldVolume.Value;
            }
        }

        private void btnMute_Checked(object sender, RoutedEventArgs e)
        {
            meMainScreen.IsMuted = true;
        }

        private void btnMute_Unchecked(object sender, RoutedEventArgs e)
        {
            meMainScreen.IsMuted = false;
        }

        private void seekBar_DragStarted(object sender, DragStartedEventArgs e)
        {
            isDragging = true;
        }

        private void seekBar_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            isDragging = false;

            // Unlike the wheel and arrow-key seeks, TimeSpan.FromSeconds keeps the fraction of a
            // second.
            meMainScreen.Position = TimeSpan.FromSeconds(sldProgress.Value);
        }

        private void sldVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // Any exception from assigning Volume is swallowed.
                meMainScreen.Volume = sldVolume.Value;
            }
            catch (Exception) { }
        }

        private void btnFF_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each click adds 0.1 to the playback speed. For example, 1.0 becomes 1.1, and
                // exceptions from the change are dropped.
                meMainScreen.SpeedRatio += 0.1;
            }
            catch (Exception) { }
        }

        private void btnRewind_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                meMainScreen.SpeedRatio -= 0.1;
            }
            catch (Exception) { }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // At the last entry, moving past it ends in an exception that the empty catch
                // swallows.
                Playlist.lbPlaylist.SelectedIndex++;

                StartOperations();
            }
            catch (Exception) { }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // From index 0 the index becomes -1, SelectedItem is null, StartOperations throws,
                // and the catch leaves the current media playing.
                Playlist.lbPlaylist.SelectedIndex--;

                StartOperations();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Total_Tracks is recomputed from the list rather than kept in step as items are added.
        /// </summary>
        private void How_Many_Tracks()
        {
            Total_Tracks = Playlist.lbPlaylist.Items.Count;
        }

        private void btnPlaylist_Click(object sender, RoutedEventArgs e)
        {
            if (Playlist.Visibility == Visibility.Hidden)
            {
                Playlist.Visibility = Visibility.Visible;
            }
            else
            {
                Playlist.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region Playlist_Operations

        /// <summary>
        /// Hooked up in the constructor because the list box belongs to the Form2 window. The
        /// double-click has already selected the item, so StartOperations plays the entry that was
        /// clicked.
        /// </summary>
        private void lbPlaylist_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            meMainScreen.Stop();
            StartOperations();
        }
        #endregion

        #region User_Interface

        private void meMainScreen_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The first click only arms the double-click window. The second click inside it
            // toggles full screen.
            if (!timeClick.Enabled)
            {
                timeClick.Enabled = true;
            }
            else if (timeClick.Enabled)
            {
                if (!fullScreen)
                {
                    WindowStyle = WindowStyle.None;
                    WindowState = WindowState.Maximized;
                    // The video is sized to the primary screen, whichever screen the window is on.
                    meMainScreen.Width = SystemParameters.PrimaryScreenWidth;
                    meMainScreen.Height = SystemParameters.PrimaryScreenHeight;
                }
                else
                {
                    WindowStyle = WindowStyle.SingleBorderWindow;
                    WindowState = WindowState.Normal;
                }

                // The timer is not reset here, so a further click before it expires toggles full
                // screen again.
                fullScreen = !fullScreen;

            }
        }

        private void Window_MouseMove_1(object sender, MouseEventArgs e)
        {
            // The panel stays visible only until the next ControlTimer tick. That timer is not
            // restarted here, so the panel can hide anywhere from almost immediately to five
            // seconds later.
            ControlPanel.Visibility = Visibility.Visible;
        }

        private void Window_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            meMainScreen.Width = this.Width;
            meMainScreen.Height = this.Height;

            // Keeps the playlist docked 15 px to the right of the player as the window grows or
            // shrinks.
            Playlist.Left = Left + this.Width + 15;
            Playlist.Top = Top;
        }

        private void sldProgress_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            try
            {
                // Shows the position and then the duration's own ToString form. If reading the
                // position or duration throws, the catch leaves the previous tooltip.
                sldProgress.ToolTip = String.Format("{0:00}", meMainScreen.Position.Hours) + ":"
                    + String.Format("{0:00}", meMainScreen.Position.Minutes) + ":"
                    + String.Format("{0:00}", meMainScreen.Position.Seconds) + "/"
                    + meMainScreen.NaturalDuration.ToString();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// PreviewKeyDown runs before focused controls handle the key, so these shortcuts work
        /// whichever control has focus. Each key is checked on its own, and at most one of them
        /// matches.
        /// </summary>
        private void Window_PreviewKeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                WindowStyle = WindowStyle.SingleBorderWindow;
                WindowState = WindowState.Normal;

                meMainScreen.Width = this.Width;
                meMainScreen.Height = this.Height;

                fullScreen = false;
            }

            if (e.Key == Key.Up)
            {
                meMainScreen.IsMuted = false;

                btnMute.IsChecked = false;

                sldVolume.Value += 0.025;

                meMainScreen.Volume = sldVolume.Value;
            }

            if (e.Key == Key.Down)
            {
                meMainScreen.IsMuted = false;

                btnMute.IsChecked = false;

                sldVolume.Value -= 0.025;

                meMainScreen.Volume = sldVolume.Value;
            }

            if (e.Key == Key.Right)
            {
                sldProgress.Value += 5;

                // Seeks 5 s using the clamped slider value, truncated to whole seconds as in
                // sldProgress_MouseWheel.
                meMainScreen.Position = new TimeSpan(0, 0, 0, (int)sldProgress.Value);
            }

            if (e.Key == Key.Left)
            {
                sldProgress.Value -= 5;

                meMainScreen.Position = new TimeSpan(0, 0, 0, (int)sldProgress.Value);
            }

            if (e.Key == Key.N)
            {
                try
                {
                    Playlist.lbPlaylist.SelectedIndex++;

                    StartOperations();
                }
                catch (Exception) { }
            }

            if (e.Key == Key.P)
            {
                try
                {
                    Playlist.lbPlaylist.SelectedIndex--;

                    StartOperations();
                }
                catch (Exception) { }
            }

            if (e.Key == Key.Space)
            {
                // Toggles on Is_Playing, which the Play/Pause button's own handlers do not update.
                // Changing IsChecked here also raises those handlers, which call Play or Pause
                // again.
                if (Is_Playing == true)
                {
                    meMainScreen.Pause();
                    btnPlayPause.IsChecked = false;
                    Is_Playing = false;
                }
                else
                {
                    meMainScreen.Play();
                    btnPlayPause.IsChecked = true;
                    Is_Playing = true;
                }
            }

            if (e.Key == Key.M)
            {
                if (btnMute.IsChecked == false)
                {
                    // Mutes by setting the volume to 0. Checking btnMute then raises
                    // btnMute_Checked, which also sets IsMuted.
                    meMainScreen.Volume = 0;
                    btnMute.IsChecked = true;
                }
                else
                {
                    // Unmuting restores the slider's volume, and unchecking btnMute clears IsMuted
                    // through its handler.
                    meMainScreen.Volume = sldVolume.Value;
                    btnMute.IsChecked = false;
                }
            }

            // Requires Control alone. Ctrl+Shift+Enter does not match, because Modifiers must
            // equal Control exactly.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Enter)
            {
                WindowStyle = WindowStyle.None;
                WindowState = WindowState.Maximized;

                meMainScreen.Width = SystemParameters.PrimaryScreenWidth;
                meMainScreen.Height = SystemParameters.PrimaryScreenHeight;

                // Sets full screen unconditionally, unlike the double-click path, which toggles.
                fullScreen = true;
            }
        }

        private void cmVolumeUp_Click(object sender, RoutedEventArgs e)
        {
            meMainScreen.IsMuted = false;

            btnMute.IsChecked = false;

            sldVolume.Value += 0.025;

            meMainScreen.Volume = sldVolume.Value;
        }

        private void cmVolumeDown_Click(object sender, RoutedEventArgs e)
        {
            meMainScreen.IsMuted = false;

            btnMute.IsChecked = false;

            sldVolume.Value -= 0.025;

            meMainScreen.Volume = sldVolume.Value;
        }

        private void cmExit_Click(object sender, RoutedEventArgs e)
        {
            meMainScreen.Stop();

            // Closing raises Window_Closing_1, which closes the playlist window and exits the
            // process.
            Close();
        }

        private void cmPlay_Click(object sender, RoutedEventArgs e)
        {
            // Unlike pressing the Play button, the menu item reports an empty list instead of
            // opening a file picker.
            if (Playlist.lbPlaylist.Items.IsEmpty)
            {
                MessageBox.Show("Nothing to play!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                btnPlayPause.IsChecked = false;
                return;
            }

            imgBackground.Visibility = Visibility.Hidden;

            // Resumes the current source. Setting IsChecked to true may raise
            // btnPlayPause_Checked, which calls Play again.
            meMainScreen.Play();
            btnPlayPause.IsChecked = true;
        }

        private void cmPause_Click(object sender, RoutedEventArgs e)
        {
            meMainScreen.Pause();
            // Unchecking the button raises btnPlayPause_Unchecked, which pauses once more.
            btnPlayPause.IsChecked = false;
        }

        #endregion
    }
}
