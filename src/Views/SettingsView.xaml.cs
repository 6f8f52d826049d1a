/*
 * Loads option values from Registry.Settings into the settings controls, previews the chosen
 * system font on a sample text, and writes the control values back when the user commits. The
 * constructor registers the view as a message listener, so a SYSTEM_OPTIONS_CHANGED local message
 * reloads the controls. OnCommit saves the settings and then broadcasts that same message, so
 * registered listeners can refresh from the new values. Reset reloads the stored values and
 * discards unsaved edits. Exit saves, tells the server the user is leaving, pauses briefly, then
 * shuts the application down.
 */
#region Using Statements

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TellaRix.HelperClasses;
using TellaRix.GARSARASvc;

#endregion

namespace TellaRix.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
	public partial class SettingsView: IMessageListener
	{
        /// <summary>
        /// The constructor
        /// </summary>
		public SettingsView()
		{
			this.InitializeComponent();
            // The constructor does not load the settings into the controls. RestoreOptions does
            // that, either when it is called directly or when an options-changed message arrives.
            Registry.RegisterListener(this);

            // Get assembly for build number
            string startupPath = System.Windows.Forms.Application.StartupPath;
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(startupPath);
            // The build number is the name of the last folder in the startup path. For example, a
            // path ending in "\1.0.42" gives "1.0.42".
            string buildNumber = dirInfo.Name;

            // The folder name is appended after "v" at the end of the version text.
            this._versionTB.Text = "GARSARA Beta 3\nWritten by Jane Doe\nExample Labs 2011\nv" + buildNumber;
		}

        /// <summary>
        /// Restores the user options 
        /// </summary>
        public void RestoreOptions()
        {
            // Any exception stops the remaining assignments and is swallowed. A failure part-way
            // through leaves the later controls showing their previous values.
            try
            {
                // update pointers
                _systemFontChooser.SelectedItem = new FontFamily(Registry.Settings.SystemFontFamily);
                _systemFontColourChooser.SelectedColor = Registry.Settings.SystemFontColour;
                // The stored double size is truncated to int, so a stored 12.7 selects 12.
                _systemFontSizeChooser.SelectedItem = (int) Registry.Settings.SystemFontSize;
                _fontBoldChk.IsChecked = Registry.Settings.IsSystemFontBold;
                _fontItalicChk.IsChecked = Registry.Settings.IsSystemFontItalics;
                _showDateTimeStampChk.IsChecked = Registry.Settings.ShowMessageTimeStamps;
                _showImagesChk.IsChecked = Registry.Settings.ShowContactImages;
                _saveGlobalHistoryChk.IsChecked = Registry.Settings.SaveGlobalHistory;
                _savePrivateHistoryChk.IsChecked = Registry.Settings.SavePrivateHistory;
                _showOfflinePopupChk.IsChecked = Registry.Settings.ShowOfflinePopup;
                _showOnlinePopupChk.IsChecked = Registry.Settings.ShowOnlinePopup;
                _showMessagePopupChk.IsChecked = Registry.Settings.ShowNewMessagePopup;
                _useWindowAnimationsChk.IsChecked = Registry.Settings.WindowAnimations;
                _windowAlwaysOnTop.IsChecked = Registry.Settings.AlwaysOnTop;
                _imagePreviewHeightTb.Text = Registry.Settings.ImagePreviewHeight.ToString();
                _imagePreviewWidthTb.Text = Registry.Settings.ImagePreviewWidth.ToString();
                _showImagePreviewChk.IsChecked = Registry.Settings.ShowImagePreviews;

                // This runs after every control is set, so the sample text shows the restored
                // font.
                OnFontSelectionChanged(null, null);
            }
            catch
            {  // ignored
            }
        }

        /// <summary>
        /// Shared preview handler, also called directly with null arguments, which it never reads.
        /// The size is parsed from the selected item's string form.
        /// </summary>
        private void OnFontSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection or a null IsChecked throws inside this block. The exception is
            // swallowed, so the sample keeps whatever properties were not yet applied, in the
            // order size, colour, family, bold, italic.
            try
            {
                this._fontSampleText.FontSize = 
                    Convert.ToDouble(this._systemFontSizeChooser.SelectedItem.ToString());
                this._fontSampleText.Foreground = 
                    new SolidColorBrush(this._systemFontColourChooser.SelectedColor);
                this._fontSampleText.FontFamily =
                    ((FontFamily)this._systemFontChooser.SelectedItem);
                this._fontSampleText.FontWeight = _fontBoldChk.IsChecked.Value ? FontWeights.Bold : FontWeights.Normal;
                this._fontSampleText.FontStyle = _fontItalicChk.IsChecked.Value ? FontStyles.Italic : FontStyles.Normal;

            }
            catch
            {  // ignored
            }
        }

        /// <summary>
        /// The bold and italic check boxes only refresh the preview. Stored settings change only in
        /// OnCommit.
        /// </summary>
        private void OnFontOptionChk(object sender, RoutedEventArgs e)
        {
            OnFontSelectionChanged(null, null);
        }

        /// <summary>
        /// Callback from the colour picker. It updates the chooser before refreshing, because the
        /// preview reads its colour from the chooser.
        /// </summary>
        private void OnFontColourChanged(Color colour)
        {
            this._systemFontColourChooser.SelectedColor = colour;
            OnFontSelectionChanged(null, null);
        }


        /// <summary>
        /// Reloads from Registry.Settings, throwing away edits that have not been committed.
        /// </summary>
        private void OnReset(object sender, MouseButtonEventArgs e)
        {
            RestoreOptions();
        }



        /// <summary>
        /// Server messages are ignored by this view.
        /// </summary>
        public void NotifyServerMessage(GARSARAMessage message)
        {
            
        }

        public void NotifyLocalMessage(LocalMessage message)
        {
            // OnCommit broadcasts this message. When it reaches this view, the controls reload, so
            // the image-size boxes then show the clamped values.
            if (message.MessageType == LocalMessageTypes.SYSTEM_OPTIONS_CHANGED)
            {
                RestoreOptions();
            }
        }

        private void OnCommit(object sender, MouseButtonEventArgs e)
        {
            // Save all settings
            try
            {
                // Family and size are read from the sample text, not from the choosers, so the
                // stored values are what the preview last applied.
                Registry.Settings.SystemFontFamily = this._fontSampleText.FontFamily.ToString();
                Registry.Settings.SystemFontColour = this._systemFontColourChooser.SelectedColor;
                Registry.Settings.SystemFontSize = this._fontSampleText.FontSize;
                // A null IsChecked makes .Value throw. Control then jumps to the outer catch after
                // the earlier fields are already assigned, and the save and the notification are
                // skipped.
                Registry.Settings.IsSystemFontBold = this._fontBoldChk.IsChecked.Value;
                Registry.Settings.IsSystemFontItalics = this._fontItalicChk.IsChecked.Value;
                Registry.Settings.ShowMessageTimeStamps = this._showDateTimeStampChk.IsChecked.Value;
                Registry.Settings.ShowContactImages = this._showImagesChk.IsChecked.Value;
                Registry.Settings.SaveGlobalHistory = this._saveGlobalHistoryChk.IsChecked.Value;
                Registry.Settings.SavePrivateHistory = this._savePrivateHistoryChk.IsChecked.Value;
                Registry.Settings.ShowOfflinePopup = this._showOfflinePopupChk.IsChecked.Value ;
                Registry.Settings.ShowOnlinePopup = this._showOnlinePopupChk.IsChecked.Value;
                Registry.Settings.ShowNewMessagePopup = this._showMessagePopupChk.IsChecked.Value;
                Registry.Settings.WindowAnimations = this._useWindowAnimationsChk.IsChecked.Value;
                Registry.Settings.AlwaysOnTop = this._windowAlwaysOnTop.IsChecked.Value;
                Registry.Settings.ShowImagePreviews = this._showImagePreviewChk.IsChecked.Value;
                // Check new image sizes
                try
                {
                    // Width is clamped to 20..180. For example, "250" becomes 180 and "5" becomes
                    // 20, while unparsable text such as "abc" makes Convert throw, and the catch
                    // stores 50 and rewrites the box.
                    Registry.Settings.ImagePreviewWidth = Convert.ToDouble(this._imagePreviewWidthTb.Text);
                    if (Registry.Settings.ImagePreviewWidth < 20)
                        Registry.Settings.ImagePreviewWidth = 20;
                    if (Registry.Settings.ImagePreviewWidth > 180)
                        Registry.Settings.ImagePreviewWidth = 180;
                }
                catch
                {
                    Registry.Settings.ImagePreviewWidth = 50;
                    this._imagePreviewWidthTb.Text = "50";
                }
                // Height follows the same clamp and fallback as width, independently, so a bad
                // height does not affect the width.
                try
                {
                    Registry.Settings.ImagePreviewHeight = Convert.ToDouble(this._imagePreviewHeightTb.Text);
                    if (Registry.Settings.ImagePreviewHeight < 20)
                        Registry.Settings.ImagePreviewHeight = 20;
                    if (Registry.Settings.ImagePreviewHeight > 180)
                        Registry.Settings.ImagePreviewHeight = 180;
                }
                catch
                {
                    Registry.Settings.ImagePreviewHeight = 50;
                    this._imagePreviewHeightTb.Text = "50";
                }
                // Saving happens after every field is assigned and before listeners are notified,
                // so they see the final values.
                HelperFunctions.SaveSettings();
                Registry.NotifyListeners(new LocalMessage() {MessageType = LocalMessageTypes.SYSTEM_OPTIONS_CHANGED});
                Registry.MainWindow.SetDropDownMessage("New Options Applied.", Colors.White, Colors.SlateBlue, 3500);
            }
            catch (Exception ex)
            {
                // Fields assigned before the failure stay changed in Registry.Settings but are not
                // saved.
                HelperFunctions.LogException(ex);
                Registry.MainWindow.SetDropDownMessage("Unable to apply the new options.", Colors.White, Colors.Red, 5000);
            }
        }

        private void OnExit(object sender, MouseButtonEventArgs e)
        {
            // Control values are not copied into Registry.Settings here, so edits not yet
            // committed in this view are not saved by this call.
            HelperFunctions.SaveSettings();
            
            // Let others know first
            GARSARAMessage garsaraMessage = new GARSARAMessage();
            garsaraMessage.SenderLogon = Registry.Username;
            garsaraMessage.MessageType = MessageTypes.USER_LEAVING;
            // Sends a USER_LEAVING message carrying the current username as the sender logon.
            Registry.Engine.SendMessageToServer(garsaraMessage);
            
            // Give it a chance to close.
            System.Threading.Thread.Sleep(300);
            // The 300 ms sleep above blocks the UI thread before the shutdown call.
            Registry.MainWindow.ShutdownApplication();


        }
	}
}
