/*
 * Shows a small always-on-top notification in the bottom-right corner of the primary screen, or a
 * centered dialog through ShowModal. ShowWindow fills in the picture, title and text, positions
 * the window, shows it and starts a one-second timer. Each tick counts the remaining seconds down,
 * restarts the count while the pointer is over the window, and closes the window once the count
 * drops below zero. Clicking the window opens the stored client's tab and brings up the main
 * window, while the text-block mouse-down handler just closes it at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TellaRix.GARSARASvc;
using TellaRix.HelperClasses;

namespace TellaRix.Controls
{
    public partial class PopupWindow : Window
    {
        private DispatcherTimer _displayTimer = new DispatcherTimer();
        /// <summary>
        /// Seconds left before closing. It runs past zero before the window closes, so a duration
        /// of 3 closes on the fourth tick (2, 1, 0, -1).
        /// </summary>
        private int _remainingDisplayTime;
        /// <summary>
        /// The duration passed to the last ShowWindow call, restored whenever the pointer is over
        /// the window.
        /// </summary>
        private int _lastRequestedDisplayTime;
        /// <summary>
        /// Client whose tab is selected when the window is clicked. It stays null for ShowModal,
        /// and then clicks do nothing.
        /// </summary>
        private GARSARALocalClient _destination;

        public PopupWindow()
        {
            InitializeComponent();
            _displayTimer.Interval = TimeSpan.FromSeconds(1);
            _displayTimer.Tick += new EventHandler(_displayTimer_Tick);
            // The popup appears without pulling focus from the active window and stays above other
            // windows.
            ShowActivated = false;
            this.Focusable = false;
            this.Topmost = true;
        }

        void _displayTimer_Tick(object sender, EventArgs e)
        {
            // Hovering over any part restarts the full countdown rather than pausing it.
            if (this.IsMouseOver || this._rootGrid.IsMouseOver||
                this._title.IsMouseOver || this._messageBody.IsMouseOver || this._closeButton.IsMouseOver)
            {
                _remainingDisplayTime = _lastRequestedDisplayTime;
            }
            else
            {
                _remainingDisplayTime--;
            }
            if (_remainingDisplayTime < 0)
            {
                _displayTimer.Stop();
                FadeOut();
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _displayTimer.Stop();
            FadeOut();
        }

        public void ShowModal(string message, string title, FrameworkElement image)
        {
            // No timer is started here, so the dialog stays until it is closed, and ShowDialog
            // blocks the caller until then.
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            _messageBody.Text = message;
            _messageBody.ToolTip = _messageBody.Text;
            _title.Text = title;
            _imageContent.Content = image;
            ShowDialog();
        }

        public void ShowWindow(int duration, string title, string message, GARSARALocalClient sender)
        {
            _remainingDisplayTime = _lastRequestedDisplayTime = duration;
            Border imageBorder = new Border();
            imageBorder.CornerRadius = new CornerRadius(5);
            // The sender's picture fills a rounded border. GARSARALocalClient.Image decodes it
            // anew on each read.
            imageBorder.Background = new ImageBrush(sender.Image);
            _imageContent.Content = imageBorder;
            _destination = sender;
            _title.Text = title;
            _messageBody.Text = message;
            _messageBody.ToolTip = _messageBody.Text;
            // Places the window at the bottom-right of the primary monitor. With a 1040-pixel
            // maximized height and a 100-pixel window, top is 1040 - 100 - 10 = 930.
            int top = System.Windows.Forms.SystemInformation.PrimaryMonitorMaximizedWindowSize.Height - (int)this.Height - 10;
            int left = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width - (int)this.Width - 5;
            this.Left = left;
            this.Top = top;
            // A popup already on screen just gets the new content and a fresh countdown from the
            // new duration.
            if (!this.IsVisible)
            {                
                FadeIn();
            }
            else
            {
                Show();
            }
            _displayTimer.Start();
        }

        public void ShowWindow(int duration, GARSARAMessage message, GARSARALocalClient sender, GARSARALocalClient destination)
        {
            _remainingDisplayTime = _lastRequestedDisplayTime = duration;
            Border imageBorder = new Border();
            imageBorder.CornerRadius = new CornerRadius(5);
            imageBorder.Background = new ImageBrush(sender.Image);
            _imageContent.Content = imageBorder;
            // Clicking this popup opens the destination's tab, not the sender's.
            _destination = destination;
            // Only global and private messages set the title and body. Any other type keeps
            // whatever text the window already showed.
            switch (message.MessageType)
            {
                case MessageTypes.GLOBAL_MESSAGE:
                    _title.Text = "New Global Message";
                    _messageBody.Text = sender.DisplayName + " says:\r\n" + message.Message;
                    break;
                case MessageTypes.PRIVATE_MESSAGE:
                    _title.Text = "New Private Message";
                    _messageBody.Text = sender.DisplayName + " says:\r\n" + message.Message;
                    break;
            }
            _messageBody.ToolTip = _messageBody.Text;
            int top = System.Windows.Forms.SystemInformation.PrimaryMonitorMaximizedWindowSize.Height - (int)this.Height - 10;
            int left = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width - (int)this.Width - 5;
            this.Left = left;
            this.Top = top;
            if (!this.IsVisible)
            {
                FadeIn();
            }
            else
            {
                Show();
            }
            _displayTimer.Start();
        }

        private void FadeIn()
        {
            this.Show();
        }

        private void FadeOut()
        {
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Without a stored client, clicks leave the window open.
            if (_destination != null)
            {
                _destination.AssociatedTab.IsSelected = true;
                _remainingDisplayTime = 0;
                Registry.MainWindow.ShowMainWindow();
                // Close ends the window for good, because a closed WPF window cannot be shown
                // again.
                this.Close();
            }
        }
    }
}
