/*
 * A WPF profile editor that loads the user's display name, status, font settings and picture from
 * Registry.MyInfo, previews the chosen font on a sample text, and sends the edits to the server
 * through Registry.Engine. The constructor registers the view as a listener, so local
 * MY_INFO_CHANGED messages reload the form and MY_IMAGE_CHANGED messages repaint the picture.
 * Picking, clearing, resetting and committing all share the _imageChanged and _imageData fields.
 * Commit sends the profile message first and then, only when the image flag is set, a separate
 * image message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TellaRix.HelperClasses;

namespace TellaRix.Views
{
    /// <summary>
    /// Interaction logic for ProfileView.xaml
    /// </summary>
    public partial class ProfileView : IMessageListener
    {
        /// <summary>
        /// Set true by OnImageClick and OnClearImage and false by reset and commit; OnCommit sends
        /// an image message only while it is true. The constructor ends by calling OnClearImage, so
        /// the flag starts out true.
        /// </summary>
        private bool _imageChanged;
        /// <summary>
        /// Holds the picked file's bytes in its original encoding, or null after clearing.
        /// </summary>
        private byte[] _imageData;

        public ProfileView()
        {
            InitializeComponent();
            // Defaults shown before any profile data arrives; index 1 selects the second entry of
            // each chooser.
            _profileFontColourChooser.SelectedColor = Colors.Black;
            _profileFontSizeChooser.SelectedIndex = 1;
            _profileFontChooser.SelectedIndex = 1;
            Registry.RegisterListener(this);
            // Called with null event args; this loads the blank picture, sets _imageData to null
            // and sets _imageChanged to true.
            OnClearImage(this, null); // set the Image to default
        }

        #region Message Processing

        public void NotifyServerMessage(GARSARASvc.GARSARAMessage message)
        {
            // Not Handled
        }

        public void NotifyLocalMessage(LocalMessage message)
        {
            // These are two separate checks, so each matching type is handled independently.
            if (message.MessageType == LocalMessageTypes.MY_INFO_CHANGED)
            {
                ResetProfile();
            }
            if (message.MessageType == LocalMessageTypes.MY_IMAGE_CHANGED)
            {
                // display image
                _imageBorder.Background = new ImageBrush(HelperFunctions.GetBitmapFromImage
                    (HelperFunctions.ByteArrayToImage(Registry.MyInfo.ImageData))) { Stretch = Stretch.Uniform };
            }
        }

        #endregion

        public void ResetAll()
        {
            OnReset(this, null);
        }

        private void ResetProfile()
        {
            // Any exception, for example from a null Registry.MyInfo, is swallowed and the
            // assignments after the failing one are skipped.
            try
            {
                _displayNameTB.Text = Registry.MyInfo.DisplayName;
                _displayStatusTB.Text = Registry.MyInfo.DisplayStatus;
                _fontBoldChk.IsChecked = Registry.MyInfo.IsFontBold;
                _fontItalicChk.IsChecked = Registry.MyInfo.IsFontItalics;
                _profileFontChooser.SelectedItem = Registry.MyInfo.FontFace;
                _profileFontColourChooser.SelectedColor = Registry.MyInfo.UserColor;
                _profileFontSizeChooser.SelectedItem = (int) Registry.MyInfo.FontSize;
                _imageChanged = false;
            }
            catch { }

            // This sits outside the try, so the preview is refreshed even when loading failed part
            // way.
            OnFontSelectionChanged(this, null);
        }

        #region Menu Event Handlers

        /// <summary>
        /// ResetAll reaches this with null args; the image is repainted from the stored profile
        /// bytes, not from _imageData.
        /// </summary>
        private void OnReset(object sender, MouseButtonEventArgs e)
        {
            ResetProfile();

            // reset the image
            _imageBorder.Background = new ImageBrush(HelperFunctions.GetBitmapFromImage
                (HelperFunctions.ByteArrayToImage(Registry.MyInfo.ImageData))) { Stretch = Stretch.Uniform };

            _imageChanged = false;
        }

        private void OnCommit(object sender, MouseButtonEventArgs e)
        {
            // Font size and face are read from the preview text, which OnFontSelectionChanged
            // keeps in step with the choosers. Colour channels are bytes from 0 to 255 widened to
            // int, and IsChecked.Value throws if a checkbox is in the null state.
            GARSARASvc.GARSARAMessage message = new GARSARASvc.GARSARAMessage
                {
                    SenderLogon = Registry.Username, 
                    MessageType = GARSARASvc.MessageTypes.USER_CHANGED_PROFILE,
                    Message = new GARSARASvc.GARSARAMember
                    {
                        DisplayName = _displayNameTB.Text,
                        DisplayStatus = _displayStatusTB.Text,
                        FontColourR = _profileFontColourChooser.SelectedColor.R,
                        FontColourG = _profileFontColourChooser.SelectedColor.G,
                        FontColourB = _profileFontColourChooser.SelectedColor.B,
                        Username = Registry.Username,
                        IsFontBold = _fontBoldChk.IsChecked.Value,
                        IsFontItalics = _fontItalicChk.IsChecked.Value,
                        FontSize = (int)_fontSampleText.FontSize,
                        FontFace = _fontSampleText.FontFamily.ToString()
                    }
                };
            
            // commit the profile changes
            Registry.Engine.SendMessageToServer(message);

            // When the picture was cleared, this message carries a null Message.
            if (_imageChanged)
            {
                // commit the image changes
                GARSARASvc.GARSARAMessage imageMessage = new GARSARASvc.GARSARAMessage
                    {
                        MessageType = GARSARASvc.MessageTypes.USER_CHANGED_IMAGE,
                        SenderLogon = Registry.Username,
                        Message = _imageData
                    };
                Registry.Engine.SendMessageToServer(imageMessage);
            }

            _imageChanged = false;

            Registry.MainWindow.SetDropDownMessage("Profile Updated.",Colors.White,Colors.SlateBlue, 3500);
        }

        private void OnFontSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The size is parsed from the selected item's text, so "12" becomes 12.0. A
                // failure on any line skips the later ones, which then keep their old values.
                _fontSampleText.FontSize = Convert.ToDouble(_profileFontSizeChooser.SelectedItem.ToString()); 
                _fontSampleText.Foreground = new SolidColorBrush(_profileFontColourChooser.SelectedColor); 
                _fontSampleText.FontFamily = (FontFamily) _profileFontChooser.SelectedItem;
                _fontSampleText.FontWeight = _fontBoldChk.IsChecked.Value ? FontWeights.Bold : FontWeights.Normal;
                _fontSampleText.FontStyle = _fontItalicChk.IsChecked.Value ? FontStyles.Italic : FontStyles.Normal;
            }
            catch { }
        }

        private void OnFontOptionChk(object sender, RoutedEventArgs e)
        {
            OnFontSelectionChanged(sender, null);
        }

        /// <summary>
        /// Invoked with a colour rather than a UI event, so it passes null for both handler
        /// arguments.
        /// </summary>
        private void OnFontColourChanged(Color colour)
        {
            _profileFontColourChooser.SelectedColor = colour;
            OnFontSelectionChanged(null, null);
        }

        private void OnImageClick(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            if (dlg.ShowDialog() == true)
            {
                // check to see if the file size is too big
                // Verify the User's File is less than 2 MB
                System.IO.FileInfo fi = new System.IO.FileInfo(dlg.FileName);
                // 2097152 is 2 × 1024 × 1024 bytes; a file of exactly that size is accepted and
                // one byte more is rejected.
                if (fi.Length > 2097152)
                {
                    // display error message
                    MessageBox.Show("Please select an image file smaller than 2 MB",
                                    "GARSARA Send File Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                
                try
                {
                    // read the image and display.
                    System.Drawing.Image image = System.Drawing.Image.FromFile(dlg.FileName);
                    _imageBorder.Background = new ImageBrush(HelperFunctions.GetBitmapFromImage(image))
                        {Stretch = Stretch.Uniform};
                    // Encoding with RawFormat keeps the bytes in the file's own format. Disposing
                    // afterwards releases the file, which Image.FromFile holds open. An unreadable
                    // file is caught below and leaves both fields unchanged.
                    _imageData = HelperFunctions.ImageToByteArray(image, image.RawFormat);
                    image.Dispose();
                    _imageChanged = true;
                }
                catch { }
            }
        }

        private void OnClearImage(object sender, MouseButtonEventArgs e)
        {
            // This load has no try, so a missing blank image throws out of the constructor.
            System.Drawing.Image image = System.Drawing.Image.FromFile(System.Windows.Forms.Application.StartupPath + "\\Images\\blank2.png");
            _imageBorder.Background = new ImageBrush(HelperFunctions.GetBitmapFromImage(image))
                { Stretch = Stretch.Uniform };
            image.Dispose();
            _imageData = null;
            _imageChanged = true;
        }

        #endregion

    }
}
