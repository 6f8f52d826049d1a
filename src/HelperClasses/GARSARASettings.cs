using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace TellaRix.HelperClasses
{
    ///<summary>
    ///Class to store various user settings
    ///</summary>
    [Serializable]
    public class GARSARASettings
    {
        public string LastUsername { get; set; }//string to store last logged in username
        public string LastPassword { get; set; }//string to store last password for user
        public bool RememberCreds { get; set; }//bool for remembering last logged in username and password
        // GUI settings
        public string SystemFontFamily { get; set; }//font name for all *application* GUI windows only! not MyMessages or their messages
        public bool ShowContactImages { get; set; }//show user and contact images
        public bool ShowMessageTimeStamps { get; set; }//show timestamps on recieved messages
        public Color SystemFontColour { get; set; }//overall app font colour
        public double SystemFontSize { get; set; }//overall app font size
        public double RetrieveTimerInterval { get; set; }//message update timer
        public double RefreshtimerInterval { get; set; }//contact list refresh timer
        public bool IsSystemFontBold { get; set; }//bool storing whether font is bold or not
        public bool IsSystemFontItalics { get; set; }//bool storing whether system font is italics or not
        public bool SaveGlobalHistory { get; set; }//save global history flag
        public bool SavePrivateHistory { get; set; }//save private window histories flag
        public bool ShowOnlinePopup { get; set; }//bool setting for compact app on contact coming online
        public bool ShowOfflinePopup { get; set; }//bool setting for compact app on contact going offline
        public bool ShowNewMessagePopup { get; set; }//bool setting for compact app on new message from contact
        public bool WindowAnimations { get; set; }//bool for performing fade in/out animations on windows
        public double LastWindowWidth { get; set; }//store width in settings
        public double LastWindowHeight { get; set; }//store height in settings
        public bool AlwaysOnTop { get; set; }//always on top setting
        public double LastWindowX { get; set; }//store position in settings
        public double LastWindowY { get; set; }//store position in settings
        public double ImagePreviewWidth { get; set; }
        public double ImagePreviewHeight { get; set; }
        public bool ShowImagePreviews { get; set; }
        public HashtableSerailizable SoundList { get; set; }//Hashtable of sound prompt users and values (for whether user should get a sound prompt when they send a message)

        ///<summary>
        ///Constructor for user settings. Sets default colours and fonts etc.
        ///</summary>
        public GARSARASettings()
        {
            // Created here so the sound methods never meet a null table; a deserialized object may
            // still replace it with whatever was saved.
            SoundList = new HashtableSerailizable();//storing as a var for serialization
            SystemFontFamily = "Verdana";//font name
            ShowContactImages = true;//show imagess
            ShowMessageTimeStamps = true;//show timestamps
            SystemFontColour = Colors.DarkGray;//font colour
            SystemFontSize = 11;//font size
            // Both timer intervals are in seconds, for example 2 means messages are fetched every
            // two seconds.
            RetrieveTimerInterval = 2;//message timer (secs)
            RefreshtimerInterval = 3;//contact refresh timer (secs)
            IsSystemFontItalics = true;//set italics
            WindowAnimations = true;//set window animations
            // These defaults give a 900 by 500 window whose top-left corner sits 100 units in from
            // each screen edge.
            LastWindowHeight = 500;//last window height
            LastWindowWidth = 900;//last window width
            LastWindowX = 100;//last window x
            LastWindowY = 100;//last window y
            ImagePreviewHeight = 50;//image preview details
            ImagePreviewWidth = 50;
            ShowImagePreviews = true;
        }
        //***********************HASH SOUNDS METHODS***************************
        internal void AddToSoundList(string username, bool playSound)//adding to the list from main window
        {
            // Only the first value for a username is kept; later calls with the same name do
            // nothing, so use UpdateSoundList to change an existing entry.
            if (!SoundList.Keys.Cast<string>().Contains(username))//contact doesn't exist
                SoundList.Add(username, playSound);
        }
        internal void UpdateSoundList(string username, bool playSound)//update the list
        {
            // Replaces the value for a known contact and falls back to adding, so after this call
            // the contact always holds playSound.
            if (SoundList.Keys.Cast<string>().Contains(username))//contact's already there - update with their settings
                SoundList[username] = playSound;
            else
                AddToSoundList(username, playSound);//otherwise add them
        }
        internal bool HasSound(string username)//check if they're in the list
        {
            // Keys are cast to string, so every key must be a string or this enumeration throws
            // InvalidCastException.
            if (SoundList.Keys.Cast<string>().Contains(username))//contact has a sound over rider
                return Convert.ToBoolean(SoundList[username]);
            else
            {
                // Looking up an unknown contact also records it with sound off, so this check
                // changes the table and the next save includes that contact.
                AddToSoundList(username, false);//not in list - add contact
                return false;
            }
        }
    }
}
