/*
 * Wraps a member record received from the server together with the local UI objects tied to that
 * user, such as the tab, selector and chat control, and derives display values from the record.
 * The font, colour, name and status properties all read the wrapped member, so MemberObject must
 * be set before they are used or they throw NullReferenceException. The picture comes from
 * ImageData when present, and otherwise from a blank image file beside the executable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using TellaRix.GARSARASvc;
using TellaRix.Controls;

namespace TellaRix.HelperClasses
{
    public class GARSARALocalClient
    {
        private GARSARAMember _serverMember;
        /// <summary>
        /// Encoded picture bytes. When null, Image falls back to the blank file.
        /// </summary>
        private byte[] _imageData;

        public GARSARAMember MemberObject 
        { 
            get { return _serverMember;} 
            set { _serverMember = value;} 
        }
        public bool IsMainWindow { get; set; }        
        public byte[] ImageData 
        { 
            get { return _imageData; } 
            set { _imageData = value; } 
        }
        public object Tag { get; set; }
        public bool IsOnline { get; set; }
        public bool FirstImageCheckCompleted { get; set; }
        public bool HasMessages { get; set; }
        public TabItem TabObject { get; set; }
        public FontFamily FontFace
        {
            // A new FontFamily is built from the member's font name on each read.
            get { return new FontFamily(_serverMember.FontFace); }
        }
        public double FontSize
        {
            get { return _serverMember.FontSize; }
        }
        public bool IsFontItalics
        {
            get { return _serverMember.IsFontItalics; }
        }
        public bool IsFontBold
        {
            get { return _serverMember.IsFontBold; }
        }
        public bool IsFontUnderlined
        {
            get { return _serverMember.IsFontUnderlined; }
        }
        public string Username
        {
            get 
            {
                // The name is normalised for comparison, so " Bob " becomes "bob". A missing name
                // gives an empty string rather than null.
                if (_serverMember.Username != null)
                {
                    return _serverMember.Username.Trim().ToLower(); 
                }
                return "";
            }
        }
        public Color UserColor
        {
            // The colour is always fully opaque, because alpha is fixed at 255 and only the
            // member's red, green and blue are used.
            get { return Color.FromArgb(255,
                (byte)_serverMember.FontColourR,
                (byte)_serverMember.FontColourG,
                (byte)_serverMember.FontColourB);}
        }
        public BackgroundTextBlock AssociatedSelector { get; set; }
        public TabItem AssociatedTab { get; set; }
        public InternalChatControl AssociatedChatControl { get; set; }
        public ClientState OnlineState { get; set; }
        public ImageSource Image
            {
                get
                {
                    // The bitmap is decoded again on every read. Without image data,
                    // Images\blank2.png next to the executable is loaded instead and released once
                    // copied, and a missing file throws.
                    if (ImageData != null)
                    {
                        return HelperFunctions.GetBitmapFromImage(HelperFunctions.ByteArrayToImage(ImageData));
                    }
                    else
                    {
                        using (System.Drawing.Image img = System.Drawing.Image.FromFile(System.Windows.Forms.Application.StartupPath +
                                                   "\\Images\\blank2.png"))
                            return HelperFunctions.GetBitmapFromImage(img);
                    }
                }
            }
        public string DisplayName
        {         
            get
            {
                // A missing or whitespace-only display name falls back to the raw, untrimmed
                // username. Otherwise the trimmed display name is returned, so "  Ann " gives
                // "Ann".
                if (_serverMember.DisplayName == null || _serverMember.DisplayName.Trim() == "")
                {
                    return _serverMember.Username;
                }
                else
                {
                    return _serverMember.DisplayName.Trim();
                }
            }
        }
        public string DisplayStatus
        {
            get
            {
                return _serverMember.DisplayStatus;
            }
        }
        /// <summary>
        /// Returns "DisplayName - DisplayStatus (Username)" or "DisplayName (Username)" if DisplayStatus is empty
        /// </summary>
        public string DisplayString
        {
            get 
            {
                string value = this.DisplayName;
                // A whitespace-only status is left out, but a real one is appended untrimmed. The
                // username is the raw server value, not the lowercased Username. For example, Ann
                // with status away and user ann1 gives "Ann - away (ann1)".
                if (_serverMember.DisplayStatus != null && _serverMember.DisplayStatus.Trim() != "")
                {
                    value += " - " + _serverMember.DisplayStatus;
                }
                value += " (" + _serverMember.Username + ")";
                return value;
            }
        }
        /// <summary>
        /// Returns "DisplayName (Username)"
        /// </summary>
        public string ShortDisplayString
        {
            get
            {
                string value = this.DisplayName;
                // The name is built the same way as DisplayString, with the status always left
                // out.
                value += " (" + _serverMember.Username + ")";
                return value;
            }
        }
    }
}
