using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TellaRix.HelperClasses;

namespace TellaRix.Controls
{
    /// <summary>
    /// A selector and header block: a line of text, a line of sub text and an optional image.
    /// A click selects the tab it is associated with.
    /// </summary>
    public partial class BackgroundTextBlock
    {
        private TabItem _associatedTab;
        private bool _isSelected;

        public BackgroundTextBlock()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        public string SubText
        {
            get { return _subText.Text; }
            set { _subText.Text = value; }
        }

        public GARSARALocalClient AssociatedClient { get; set; }

        /// <summary>
        /// The tab also gets this block as its Tag, so a tab control's selection handler can find
        /// the selector of a tab.
        /// </summary>
        public TabItem AssociatedTab
        {
            get { return _associatedTab; }
            set
            {
                _associatedTab = value;
                _associatedTab.Tag = this;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                _background.Background = value ? SystemColors.HighlightBrush : Brushes.Transparent;
                if (value)
                {
                    _text.TextDecorations = null;
                    if (_associatedTab != null)
                        _associatedTab.IsSelected = true;
                }
            }
        }

        public ImageSource BackgroundImage
        {
            get { return _image.Source; }
            set { _image.Source = value; }
        }

        public bool HasImage
        {
            get { return _image.Visibility == Visibility.Visible; }
            set { _image.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Shows the image held in imageData, or Images/blank2.png for null.
        /// </summary>
        public void SetBackgroundImage(byte[] imageData)
        {
            BackgroundImage = HelperFunctions.GetBitmapFromImage(HelperFunctions.ByteArrayToImage(imageData));
        }

        /// <summary>
        /// Marks the text of an unread tab until the tab is selected.
        /// </summary>
        public void FlashUnderline()
        {
            _text.TextDecorations = TextDecorations.Underline;
            HelperFunctions.FadeOutIn(this, TimeSpan.FromSeconds(0.3));
        }

        private void OnClick(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }
    }
}
