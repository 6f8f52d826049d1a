/*
 * Runs one chat conversation pane in a WPF window: either the shared room (IsMainWindow true) or a
 * private conversation with AssociatedClient. The constructor registers the control with Registry
 * as a message listener, so server and local messages arrive through NotifyServerMessage and
 * NotifyLocalMessage. Both marshal onto the dispatcher, filter by message type and sender, and
 * render text, file offers, failed sends and typing notices into _incomingTB. Text typed in
 * _outgoingTB is sent through Registry.Engine when Return is pressed. Files are uploaded in
 * 96000-byte parts on thread-pool threads and then announced with a file-transfer message.
 * _ongoingXferCount is shared by uploads and downloads, and clearing the history is refused while
 * it is above zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Win32;
using TellaRix.HelperClasses;
using TellaRix.GARSARASvc;
using ProgressBar = System.Windows.Controls.ProgressBar;
using RichTextBox = System.Windows.Controls.RichTextBox;
using Run = System.Windows.Documents.Run;
using Registry = TellaRix.HelperClasses.Registry;

namespace TellaRix.Controls
{
    /// <summary>
    /// Interaction logic for InternalChatControl.xaml
    /// </summary>
    public partial class InternalChatControl : IMessageListener
    {
        /// <summary>
        /// Backing field for AssociatedClient. Assign it through the property so that SetInfo
        /// refreshes the header.
        /// </summary>
        GARSARALocalClient _associatedClient;
        /// <summary>
        /// Username copied from the associated client in SetInfo. SERVER_PROFILE_IMAGE_RESPONSE
        /// messages are matched against it with an exact, case-sensitive comparison, unlike the
        /// trimmed, lower-cased comparisons used elsewhere.
        /// </summary>
        string _username;
        /// <summary>
        /// Number of uploads and downloads in progress. Uploads change it from pool threads, so
        /// every change goes through Interlocked. OnClearMessages refuses to clear the history
        /// while it is above zero.
        /// </summary>
        int _ongoingXferCount;

        /// <summary>
        /// True for the shared room pane. It chooses the global or private message types when
        /// sending and decides which incoming message types this pane accepts.
        /// </summary>
        public bool IsMainWindow { get; set; }
        /// <summary>
        /// Contact-list item for this conversation. It is flashed when a message or file arrives
        /// while the tab is not selected, and passed to SetClientOnline on logon and leave.
        /// </summary>
        public BackgroundTextBlock AssociatedSelector { get; set; }
        /// <summary>
        /// Tab that hosts this pane. Its IsSelected state decides whether notifications are raised
        /// and whether a changed profile image is requested immediately.
        /// </summary>
        public TabItem AssociatedTab { get; set; }

        /// <summary>
        /// The setter calls SetInfo straight away, and SetInfo dereferences the new value.
        /// Assigning null therefore fails inside the dispatcher call.
        /// </summary>
        public GARSARALocalClient AssociatedClient
        {
            get => _associatedClient;
            set
            {
                _associatedClient = value;
                SetInfo();
            }
        }

        /// <summary>
        /// Copies the display name, status and username of AssociatedClient into the header and
        /// into _username. Dispatcher.Invoke lets callers on any thread use it, and it blocks until
        /// the UI thread has applied the values.
        /// </summary>
        void SetInfo()
        {
            Dispatcher.Invoke(new Action(() =>
                              {
                                  _contactInfo.Text = AssociatedClient.DisplayName;
                                  _contactInfo.SubText = AssociatedClient.DisplayStatus;
                                  _username = AssociatedClient.Username;
                              })
            );
        }

        /// <summary>
        /// Non-null data: a private pane sets the header's background image and stores the bytes on
        /// AssociatedClient, while the main pane only converts them to a bitmap for its header.
        /// Null data: a private pane clears both, and the main pane keeps its current image. In
        /// every case HasImage is then reapplied from the ShowContactImages setting.
        /// </summary>
        public void SetImage(byte[] imageData)
        {
            Dispatcher.Invoke(new Action(delegate
                              {
                                  if(imageData != null)
                                  {
                                      if(!IsMainWindow)
                                      {
                                          _contactInfo.SetBackgroundImage(imageData);
                                          AssociatedClient.ImageData = imageData;
                                      }
                                      else
                                          _contactInfo.BackgroundImage =
                                              HelperFunctions.GetBitmapFromImage(
                                                  HelperFunctions.ByteArrayToImage(imageData));
                                  }
                                  else
                                  {
                                      // Any exception while clearing the image is swallowed, so a
                                      // failed clear leaves the old image in place without a
                                      // report.
                                      try
                                      {
                                          if(!IsMainWindow)
                                          {
                                              AssociatedClient.ImageData = null;
                                              _contactInfo.SetBackgroundImage(null);
                                          }
                                      }
                                      catch(Exception) { }
                                  }
                                  
                                  // Applied on every call, so turning the setting off hides the
                                  // image even though the bytes stay stored on the client.
                                  _contactInfo.HasImage = Registry.Settings.ShowContactImages;
                              })
            );
        }

        /// <summary>
        /// Time the last typing notice was sent. OnOutgoingKeyUp sends a new notice only when more
        /// than 4 seconds have passed since this value.
        /// </summary>
        DateTime                                                 _lastType   = DateTime.Now;
        /// <summary>
        /// One entry per typing notice received, each paired with its own 3-second timer. The same
        /// username can appear several times; OnTypingListChanged removes duplicate display names
        /// before showing them.
        /// </summary>
        readonly List<KeyValuePair<string, DispatcherTimer>> _typingList = new List<KeyValuePair<string, DispatcherTimer>>();

        /// <summary>
        /// Registering as a listener before any message arrives lets NotifyServerMessage and
        /// NotifyLocalMessage feed this pane. The outgoing box takes the user's font style at
        /// construction.
        /// </summary>
        public InternalChatControl()
        {
            InitializeComponent();
            Registry.RegisterListener(this);
            SetOutgoingTB();

            // Removes the default empty paragraph so that the first received message is the first
            // block in the history.
            _incomingTB.Document.Blocks.Clear();
            _incomingTB.Document.LineHeight = 2;
        }

        /// <summary>
        /// Applies the local user's font size, face, colour, italics and weight to the outgoing
        /// box. It does nothing while Registry.MyInfo is null. It is called again on
        /// MY_INFO_CHANGED and after each send, because sending clears all formatting properties
        /// from the box.
        /// </summary>
        void SetOutgoingTB()
        {
            GARSARALocalClient info = Registry.MyInfo;
            if(info != null)
            {
                _outgoingTB.FontSize      = info.FontSize;
                _outgoingTB.FontFamily    = info.FontFace;
                _outgoingTB.Foreground    = new SolidColorBrush(info.UserColor);
                _outgoingTB.FontStyle     = info.IsFontItalics ? FontStyles.Italic : FontStyles.Normal;
                _outgoingTB.FontWeight    = info.IsFontBold ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        /// <summary>
        /// Every case first checks whether the message belongs to this pane and returns early if
        /// not. That return only leaves the dispatched delegate. Message types with empty cases are
        /// received and ignored.
        /// </summary>
        public void NotifyServerMessage(GARSARAMessage message)
        {
            Dispatcher.Invoke(new Action(delegate
                              {
                                  switch(message.MessageType)
                                  {
                                      case MessageTypes.GLOBAL_MESSAGE:
                                          // Room messages are shown only in the main pane, so
                                          // private panes never duplicate them.
                                          if(!IsMainWindow) return;

                                          ReceiveTextMessage(message);
                                          break;

                                      case MessageTypes.PRIVATE_MESSAGE:
                                          // Accepts the message when the local user sent it to
                                          // this pane's contact (the server's echo of one's own
                                          // message) or when the contact sent it. Both sides are
                                          // trimmed and lower-cased. Example with local user "Me"
                                          // and contact "Bob": Me→Bob passes, Bob→Me passes,
                                          // Me→Carol is rejected.
                                          if(      (message.SenderLogon.ToLower().Trim() != Registry.Username.ToLower().Trim()
                                                   || message.ReceiverLogon.ToLower().Trim()
                                                   != AssociatedClient.Username.Trim().ToLower())
                                                   && message.SenderLogon.Trim().ToLower()
                                                   != AssociatedClient.Username.Trim().ToLower()
                                          ) return;

                                          ReceiveTextMessage(message);
                                          break;

                                      // Handled only in the private pane for the profile's owner.
                                      // The contact-list entry is updated from the GARSARAMember
                                      // first, then the header is refreshed from AssociatedClient.
                                      case MessageTypes.SERVER_PROFILE_RESPONSE:
                                          if(IsMainWindow || message.SenderLogon.Trim().ToLower()
                                             != AssociatedClient.Username.Trim().ToLower()) return;

                                          Registry.MainWindow.UpdateContactSelector(message.Message as GARSARAMember);
                                          SetInfo();
                                          break;

                                      case MessageTypes.SERVER_DBMESSAGES_REPONSE:
                                          break;

                                      case MessageTypes.SERVER_PROFILE_IMAGE_RESPONSE:
                                          // Matches the receiver against the username captured in
                                          // SetInfo, so only the pane for that contact takes the
                                          // image.
                                          if(message.ReceiverLogon != _username) return;

                                          SetImage(message.Message as byte[]);
                                          break;
                                      // When the contact changes their image and this tab is
                                      // visible, the new image is requested at once. Otherwise
                                      // only FirstImageCheckCompleted is reset to false on the
                                      // client.
                                      case MessageTypes.USER_CHANGED_IMAGE:
                                          if(IsMainWindow) return;

                                          // The else below belongs to the inner IsSelected test,
                                          // so an image change by any other user does nothing.
                                          if(message.SenderLogon.Trim().ToLower()
                                             == AssociatedClient.Username.Trim().ToLower())
                                              if(AssociatedTab.IsSelected)
                                                  Registry.Engine.SendMessageToServer(
                                                      new GARSARAMessage
                                                      {
                                                          MessageType = MessageTypes.USER_REQUEST_PROFILE_IMAGE,
                                                          SenderLogon = Registry.Username,
                                                          ReceiverLogon = AssociatedClient.Username,
                                                          SenderTimeStamp = DateTime.Now
                                                      }
                                                  );
                                              else
                                                  AssociatedClient.FirstImageCheckCompleted = false;
                                          break;

                                      case MessageTypes.USER_CLOAKSTATUS_CHANGE:
                                          break;

                                      case MessageTypes.USER_CHANGED_AWAYSTATUS:
                                          break;

                                      // Marks the contact's selector online when the contact logs
                                      // on; USER_LEAVING below does the same for offline.
                                      case MessageTypes.USER_LOGON:
                                          if(IsMainWindow) return;

                                          if(message.SenderLogon.Trim().ToLower()
                                             == AssociatedClient.Username.Trim().ToLower())
                                              Registry.MainWindow.SetClientOnline(
                                                  AssociatedSelector, true, ClientState.ONLINE
                                              );
                                          break;

                                      case MessageTypes.USER_LEAVING:
                                          if(IsMainWindow) return;

                                          if(message.SenderLogon.Trim().ToLower()
                                             == AssociatedClient.Username.Trim().ToLower())
                                              Registry.MainWindow.SetClientOnline(
                                                  AssociatedSelector, false, ClientState.OFFLINE
                                              );
                                          break;

                                      case MessageTypes.USER_STATE_AWAY:
                                          break;

                                      case MessageTypes.USER_STATE_BUSY:
                                          break;

                                      case MessageTypes.USER_STATE_NORMAL:
                                          break;

                                      // Typing notices in the room are shown only in the main
                                      // pane, and the local user's own notices are ignored.
                                      case MessageTypes.USER_TYPING_GLOBAL:
                                          if(!IsMainWindow) return;

                                          if(message.SenderLogon.ToLower().Trim()
                                             != Registry.Username.ToLower().Trim())
                                              AddUserToTypingList(message.SenderLogon);
                                          break;

                                      // Has no IsMainWindow check. It accepts typing notices whose
                                      // sender matches this pane's contact.
                                      case MessageTypes.USER_TYPING_PRIVATE:
                                          if(message.SenderLogon.ToLower().Trim()
                                             == AssociatedClient.Username.ToLower().Trim())
                                              AddUserToTypingList(message.SenderLogon);
                                          break;

                                      // Same sender/receiver filter as PRIVATE_MESSAGE: either
                                      // one's own offer echoed to this contact, or an offer from
                                      // the contact.
                                      case MessageTypes.PRIVATE_FILE_XFER:
                                          if(      (message.SenderLogon.ToLower().Trim() != Registry.Username.ToLower().Trim()
                                                   || message.ReceiverLogon.ToLower().Trim()
                                                   != AssociatedClient.Username.Trim().ToLower())
                                                   && message.SenderLogon.Trim().ToLower()
                                                   != AssociatedClient.Username.Trim().ToLower()
                                          ) return;

                                          ReceiveFileTransfer(message);
                                          break;

                                      case MessageTypes.GLOBAL_FILE_XFER:
                                          if(!IsMainWindow) return;

                                          ReceiveFileTransfer(message);
                                          break;
                                  }
                              })
            );
        }

        /// <summary>
        /// Adds a new entry for every notice, even when the user is already listed. Each entry is
        /// dropped by its own timer 3 seconds later, so a user stays listed until 3 seconds after
        /// their latest notice.
        /// </summary>
        void AddUserToTypingList(string username)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            timer.Tick += typing_Tick;
            var pair = new KeyValuePair<string, DispatcherTimer>(username, timer);
            _typingList.Add(pair);
            // The timer carries its own pair in Tag so the tick handler can remove exactly that
            // entry. KeyValuePair equality compares the string by value and the timer by
            // reference, so other entries for the same user are kept.
            timer.Tag = pair;
            timer.Start();
            OnTypingListChanged();
        }

        /// <summary>
        /// One-shot: the timer is stopped before its entry is removed, so it never fires twice.
        /// </summary>
        void typing_Tick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            timer.Stop();
            var pair = (KeyValuePair<string, DispatcherTimer>)timer.Tag;
            _typingList.Remove(pair);
            OnTypingListChanged();
        }

        /// <summary>
        /// Rebuilds the typing label from the current entries. Usernames not found in the contact
        /// list are skipped. Example: entries Ann, Ann, Bob become "Ann, Bob are typing."; a single
        /// Ann becomes "Ann is typing."; no entries give an empty label.
        /// </summary>
        void OnTypingListChanged()
        {
            var list = new List<string>();
            for(var i = 0; i < _typingList.Count; i++)
            {
                BackgroundTextBlock item = Registry.MainWindow.GetCLItem(_typingList[i].Key);
                if(item != null)
                    list.Add(item.AssociatedClient.DisplayName);
            }

            list = list.Distinct().ToList();
            if(list.Count > 0)
            {
                _typingListTb.Text = "";
                foreach(string item in list)
                    _typingListTb.Text += item + ", ";
                // The list is non-empty here, so the text ends with ", " and cutting two
                // characters removes that trailing separator.
                _typingListTb.Text = _typingListTb.Text.Substring(0, _typingListTb.Text.Length - 2);
                if(list.Count > 1)
                    _typingListTb.Text += " are typing.";
                else
                    _typingListTb.Text += " is typing.";
            }
            else
                _typingListTb.Text = "";
        }

        /// <summary>
        /// Shows a file offer: a red intro line, the name and size from ExtraInfo1 and ExtraInfo2,
        /// and a download link. Clicking the link downloads UploadsUrl plus ExtraInfo3 into
        /// "Received Files", with live statistics, a cancel link and, on success, an open-folder
        /// link. An unknown sender falls back to Registry.MyInfo's style. When that is also null,
        /// nothing is shown. Any exception is logged.
        /// </summary>
        void ReceiveFileTransfer(GARSARAMessage message)
        {
            try
            {
                BackgroundTextBlock  clientItem = Registry.MainWindow.GetCLItem(message.SenderLogon);
                GARSARALocalClient info;
                if(clientItem == null)
                    info = Registry.MyInfo;
                else
                    info = clientItem.AssociatedClient;
                if(info == null)
                    return;
                // The intro line is always red in the system font; only the file details use the
                // sender's colour.
                var           para            = new Paragraph();
                var           introForeColor  = new SolidColorBrush(Colors.Red);
                var           messageForeColor = new SolidColorBrush(info.UserColor);

                var timeStamp = "";
                if(Registry.Settings.ShowMessageTimeStamps)
                    timeStamp += "<" + message.ServerTimeStamp + "> ";
                var introRun = new Run(timeStamp + info.DisplayName + " is sending you a file:\r\n");
                introRun.FontFamily = new FontFamily(Registry.Settings.SystemFontFamily);
                introRun.FontSize   = Registry.Settings.SystemFontSize;
                introRun.Foreground = introForeColor;
                if(Registry.Settings.IsSystemFontBold)
                    introRun.FontWeight = FontWeights.Bold;
                if(Registry.Settings.IsSystemFontItalics)
                    introRun.FontStyle = FontStyles.Italic;
                para.Inlines.Add(introRun);

                string messageStr     = "File name: " + message.ExtraInfo1 + "\nFile Size: " + message.ExtraInfo2;
                var messageRun       = new Run(messageStr);
                messageRun.FontFamily = new FontFamily(Registry.Settings.SystemFontFamily);
                messageRun.FontSize   = Registry.Settings.SystemFontSize;
                messageRun.Foreground = messageForeColor;
                para.Inlines.Add(messageRun);

                // The single Run inside this link is rewritten as the download moves through its
                // states: downloading, completed, cancelled or failed.
                var downloadLink =
                    new Hyperlink(
                        new Run("\r\nClick here to download now.")
                    );
                downloadLink.FontFamily       = introRun.FontFamily;
                downloadLink.FontStyle        = introRun.FontStyle;
                downloadLink.FontSize         = introRun.FontSize;
                downloadLink.TextDecorations  = introRun.TextDecorations;
                downloadLink.Foreground       = new SolidColorBrush(Colors.Blue);

                // The open and cancel links start disabled with empty text, so they are invisible
                // until filled. The cancel link is added to the paragraph when the download
                // starts; the open link only after a successful download.
                var openLink =
                    new Hyperlink(
                        new Run("")
                    );
                openLink.FontFamily      = introRun.FontFamily;
                openLink.FontStyle       = introRun.FontStyle;
                openLink.FontSize        = introRun.FontSize;
                openLink.TextDecorations = introRun.TextDecorations;
                openLink.IsEnabled       = false;
                openLink.Foreground      = new SolidColorBrush(Colors.Blue);

                var cancelLink =
                    new Hyperlink(
                        new Run("")
                    );
                cancelLink.FontFamily      = introRun.FontFamily;
                cancelLink.FontStyle       = introRun.FontStyle;
                cancelLink.FontSize        = introRun.FontSize;
                cancelLink.TextDecorations = introRun.TextDecorations;
                cancelLink.IsEnabled       = false;
                cancelLink.Foreground      = new SolidColorBrush(Colors.Blue);

                // ExtraInfo3 is appended to the configured uploads URL. For uploads from this
                // program it is the file's MD5 hex string plus ".zip", as set in SendFile.
                string downloadURL = System.Configuration.ConfigurationManager.AppSettings["UploadsUrl"] + message.ExtraInfo3;
                string baseDir     = Registry.WorkingDir + "Received Files";
                // Files go into a subfolder named after the sender's logon, but only when that
                // path resolves inside baseDir (checked on click).
                string userDir     = baseDir + "\\" + message.SenderLogon;
                // GetFileName drops any directory part of the sender-supplied name. For example,
                // "a\b\c.txt" becomes "c.txt", so the file is written directly into the chosen
                // folder.
                string fileName    = Path.GetFileName(Convert.ToString(message.ExtraInfo1));


                // Shows percentage progress, 0 to 100, taken from the download progress events.
                var pb = new ProgressBar();
                pb.Width = 200;
                pb.Height = 5;
                pb.Maximum = 100;
                pb.Minimum = 0;

                // These statistic runs are added to the paragraph only once the download starts,
                // so an offer that is never accepted shows just its intro and link.
                var downloadedBytesIntroRun = new Run("\r\nDownloaded: ");
                var downloadedBytesRun = new Run();
                var downloadSpeedIntroRun = new Run("\r\nDownload Speed: ");
                var downloadSpeedRun = new Run();
                var timeLeftIntroRun = new Run("\r\nEstimated Time Left: ");
                var timeLeftRun = new Run();

                // The link is disabled as soon as it is clicked. Every branch of the completion
                // handler leaves it disabled, so each offer can be downloaded at most once.
                downloadLink.Click += delegate
                {
                    // Matched by the decrement in the completion handler, which also runs for
                    // cancelled and failed downloads.
                    Interlocked.Increment(ref _ongoingXferCount);
                    para.Inlines.Add(downloadedBytesIntroRun);
                    para.Inlines.Add(downloadedBytesRun);
                    para.Inlines.Add(downloadSpeedIntroRun);
                    para.Inlines.Add(downloadSpeedRun);
                    para.Inlines.Add(timeLeftIntroRun);
                    para.Inlines.Add(timeLeftRun);
                    para.Inlines.Add(new Run(Environment.NewLine));
                    para.Inlines.Add(pb);
                    para.Inlines.Add(cancelLink);
                    var startTime        = DateTime.Now;
                    pb.Visibility        = Visibility.Visible;
                    downloadLink.IsEnabled = false;
                    var hasDir           = false;
                    // The user folder is used only when IsWithinFolder confirms it. For example, a
                    // logon of "..\x" resolves outside baseDir, so hasDir stays false and the file
                    // goes straight into baseDir.
                    if(!Directory.Exists(baseDir))
                        Directory.CreateDirectory(baseDir);
                    try
                    {
                        if(IsWithinFolder(baseDir, userDir))
                        {
                            if(!Directory.Exists(userDir))
                                Directory.CreateDirectory(userDir);
                            hasDir = true;
                        }
                    }
                    catch(Exception ex)
                    {
                        HelperFunctions.LogException(ex);
                    }

                    // Target path: the user folder when it was accepted, otherwise baseDir.
                    var outFile = baseDir  + @"\" + fileName;
                    if(hasDir)
                        outFile = userDir + @"\" + fileName;
                    (downloadLink.Inlines.FirstInline as Run).Text = "\r\nDownloading... ";
                    // The download is asynchronous. Because the click handler runs on the UI
                    // thread, WebClient raises its progress and completion events back on that
                    // thread, which lets the handlers below touch the document directly.
                    var client = new WebClient();
                    client.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    client.CachePolicy       = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                    client.DownloadFileAsync(new Uri(downloadURL), outFile);

                    (cancelLink.Inlines.FirstInline as Run).Text = "\r\nCancel.";
                    cancelLink.IsEnabled                         = true;
                    // CancelAsync ends the download through the completion handler with Cancelled
                    // set, which writes "Download Cancelled!" and "Cancelled.".
                    cancelLink.Click += delegate(object sender1, RoutedEventArgs e)
                                        {
                                            client.CancelAsync();
                                            (cancelLink.Inlines.FirstInline as Run).Text = "";
                                            cancelLink.IsEnabled = false;
                                        };
                    // Opens Explorer with the downloaded file selected. Errors starting Explorer
                    // are only logged.
                    openLink.Click += delegate(object sender1, RoutedEventArgs e)
                                      {
                                          try
                                          {
                                              Process.Start("explorer.exe", "/select, " + outFile);
                                          }
                                          catch(Exception ex)
                                          {
                                              HelperFunctions.LogException(ex);
                                          }
                                      };
                    // Re-enables the download link and then disables it again in each of the three
                    // branches: success, cancelled and error. Only success adds the open-folder
                    // link. An error is any non-null Error that is not a cancellation.
                    AsyncCompletedEventHandler clientDownloadCompletedHandler = (s, completedParms) =>
                                                                                {
                                                                                    Interlocked.Decrement(ref _ongoingXferCount);
                                                                                    (cancelLink.Inlines.FirstInline as Run).Text = "";
                                                                                    cancelLink.IsEnabled = false;
                                                                                    downloadLink.IsEnabled = true;
                                                                                    if((completedParms.Error == null) && (!completedParms.Cancelled))
                                                                                    {
                                                                                        downloadLink.IsEnabled = false;
                                                                                        (downloadLink.Inlines.FirstInline as Run).Text = "\r\nDownload completed! ";
                                                                                        openLink.IsEnabled = true;
                                                                                        (openLink.Inlines.FirstInline as Run).Text = "\r\nClick here to open the folder with the file.";
                                                                                        timeLeftRun.Text = "Completed.";
                                                                                        para.Inlines.Add(openLink);
                                                                                    }
                                                                                    else if(completedParms.Cancelled)
                                                                                    {
                                                                                        downloadLink.IsEnabled = false;
                                                                                        (downloadLink.Inlines.FirstInline as Run).Text = "\r\nDownload Cancelled!";
                                                                                        timeLeftRun.Text = "Cancelled.";
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        downloadLink.IsEnabled = false;
                                                                                        (downloadLink.Inlines.FirstInline as Run).Text = "\r\nDownload failed!";
                                                                                        timeLeftRun.Text = "Error.";
                                                                                    }
                                                                                };
                    client.DownloadFileCompleted += clientDownloadCompletedHandler;

                    // Speed is total bytes received divided by elapsed seconds, then by 1024 to
                    // give KB/s. Example: 2,097,152 bytes after 4 s gives "2.000MB" and
                    // "512.00KBs"; with 1,048,576 bytes left, time left is 1,048,576 / (512 ×
                    // 1024) = 2 s, shown as "00:00:02".
                    DownloadProgressChangedEventHandler downloadProgressHandler = (s, changeParms) =>
                                                                                  {
                                                                                      pb.Value = changeParms.ProgressPercentage;
                                                                                      const int bytesPerMb = 1048576; //1024 * 1024;
                                                                                      downloadedBytesRun.Text = (changeParms.BytesReceived / (double)bytesPerMb).ToString("0.000MB");
                                                                                      DateTime now = DateTime.Now;
                                                                                      TimeSpan ts = now - startTime;
                                                                                      double seconds = ts.TotalSeconds;
                                                                                      double speed = changeParms.BytesReceived / seconds;
                                                                                      speed = speed / 1024;

                                                                                      downloadSpeedRun.Text = speed.ToString("0.00KBs");

                                                                                      timeLeftRun.Text = (new TimeSpan(0, 0, (int)((changeParms.TotalBytesToReceive - changeParms.BytesReceived) / (speed * 1024)))).ToString();
                                                                                  };
                    client.DownloadProgressChanged += downloadProgressHandler;
                };
                // At first only the intro, the file details and the download link are visible.
                para.Inlines.Add(downloadLink);
                _incomingTB.Document.Blocks.Add(para);
                // The history scrolls to the new entry only while the auto-scroll checkbox is
                // checked; an unchecked or indeterminate state leaves it where it is.
                if((_scrollMessagesCB.IsChecked != null) && (bool)_scrollMessagesCB.IsChecked)
                    _messageScroller.ScrollToBottom();
                // When this conversation's tab is not in front, the selector flashes and a
                // clickable notification names the contact.
                if(!AssociatedTab.IsSelected)
                {
                    AssociatedSelector.FlashUnderline();
                    Registry.MainWindow.SetClickableNotification("New file transfer received from " + AssociatedClient.DisplayName, Colors.White, Colors.Teal, AssociatedClient.Username, AssociatedSelector);
                }

                // The popup appears only when the main window is hidden and the new-message popup
                // setting is on.
                if(!Registry.MainWindow.IsVisible)
                    if(Registry.Settings.ShowNewMessagePopup)
                    {
                        var popup = new PopupWindow();
                        popup.ShowWindow(10, message, info, AssociatedClient);
                    }
            }
            catch(Exception ex)
            {
                HelperFunctions.LogException(ex);
            }
        }

        void downloadLink_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Both paths are made absolute first, and a separator is added to the base. Without it,
        /// "C:\A\Received Files2\x" would wrongly match the base "C:\A\Received Files". The
        /// comparison ignores case, as Windows paths do.
        /// </summary>
        private static bool IsWithinFolder(string baseDir, string path)
        {
            string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Opens Explorer with the path stored in the link's Tag selected; errors are only logged.
        /// </summary>
        void open_Click(object sender, RoutedEventArgs e)
        {
            var link = sender as Hyperlink;
            var file = link.Tag as string;
            try
            {
                Process.Start("explorer.exe", "/select, " + file);
            }
            catch(Exception ex)
            {
                HelperFunctions.LogException(ex);
            }
        }

        /// <summary>
        /// Renders a chat message: an intro line in the system font and colour, then the text in
        /// the sender's font and colour, with web addresses turned into links. Image links can also
        /// get a preview. Afterwards the history may scroll, notifications may fire and a sound may
        /// play. An unknown sender falls back to MyInfo's style; all exceptions are logged.
        /// </summary>
        void ReceiveTextMessage(GARSARAMessage message)
        {
            try
            {
                BackgroundTextBlock  clientItem = Registry.MainWindow.GetCLItem(message.SenderLogon);
                GARSARALocalClient info;
                if(clientItem == null)
                    info = Registry.MyInfo;
                else
                    info = clientItem.AssociatedClient;
                if(info == null)
                    return;
                var           para            = new Paragraph();
                var           introForeColor  = new SolidColorBrush(Registry.Settings.SystemFontColour);
                var           messageForeColor = new SolidColorBrush(info.UserColor);

                var timeStamp = "";
                if(Registry.Settings.ShowMessageTimeStamps)
                    timeStamp += "<" + message.ServerTimeStamp + "> ";
                // The sender logon "SERVER", matched exactly, is labelled "Server" instead of the
                // looked-up display name.
                var introRun =
                    new Run(
                        timeStamp + (message.SenderLogon == "SERVER" ? "Server" : info.DisplayName) + " says:\r\n");
                introRun.FontFamily = new FontFamily(Registry.Settings.SystemFontFamily);
                introRun.FontSize   = Registry.Settings.SystemFontSize;
                introRun.Foreground = introForeColor;
                if(Registry.Settings.IsSystemFontBold)
                    introRun.FontWeight = FontWeights.Bold;
                if(Registry.Settings.IsSystemFontItalics)
                    introRun.FontStyle = FontStyles.Italic;
                para.Inlines.Add(introRun);

                string messageStr = message.Message as string;

                #region URL Detection

                var    delim = new[] { "~!~@delim@~!~" };
                var r     = new Regex("(?:^|[\\s\\[\\]\\}\\{\\(\\)\\'\\\"<>])((?:(?:https?|gopher|ftp|file|irc):\\/\\/|www\\.)[a-zA-Z0-9\\.\\-=;&%\\?]+(?:\\/?[a-zA-Z0-9\\.\\-=;:'{}><,~`*_!@^#$|+&%\\?]*)*)");
                MatchCollection matches = r.Matches(messageStr);
                foreach(Match m in matches)
                    messageStr = messageStr.Replace(m.Value, delim[0]);
                string[] messageArr = messageStr.Split(delim, StringSplitOptions.None);

                #endregion

                // Text pieces and links are interleaved by index: piece i is followed by link i
                // while i is below matches.Count, so the last piece has no link after it.
                int count = 0;
                foreach(string item in messageArr)
                {
                    var messageRun       = new Run(item);
                    messageRun.FontFamily = info.FontFace;
                    messageRun.FontSize   = info.FontSize;
                    if(info.IsFontBold)
                        messageRun.FontWeight = FontWeights.Bold;
                    if(info.IsFontItalics)
                        messageRun.FontStyle = FontStyles.Italic;
                    messageRun.Foreground = messageForeColor;
                    para.Inlines.Add(messageRun);

                    #region Create URL link

                    // The link's visible text is the full m.Value, including the leading separator
                    // character, while its Tag holds the bare address from group 1.
                    if(count < matches.Count)
                    {
                        var hp =
                            new Hyperlink(
                                new Run(matches[count].Value)
                            );
                        // When previews are on and the address ends in .jpg, .jpeg, .png, .gif or
                        // .bmp (ignoring case), an empty Image is placed before the link and
                        // filled later. The extension test on m.Value is equivalent to testing
                        // group 1, because both end at the same character.
                        if(Registry.Settings.ShowImagePreviews)
                            if(matches[count].Value.EndsWith(".jpg", true, CultureInfo.InvariantCulture)
                               || matches[count].Value.EndsWith(".jpeg", true, CultureInfo.InvariantCulture)
                               || matches[count].Value.EndsWith(".png", true, CultureInfo.InvariantCulture)
                               || matches[count].Value.EndsWith(".gif", true, CultureInfo.InvariantCulture)
                               || matches[count].Value.EndsWith(".bmp", true, CultureInfo.InvariantCulture))
                            {
                                var clientSvc = new RelaySvc.ServiceSoapClient();
                                var image     = new Image();
                                // Int16.MaxValue milliseconds, about 32.8 seconds, keeps the
                                // full-size tooltip open far longer than the default.
                                ToolTipService.SetShowDuration(image, Int16.MaxValue);
                                string url = matches[count].Groups[1].Value;
                                para.Inlines.Add(image);
                                // The relay call and the download both block, so they run on a
                                // pool thread. Only the final image setup is sent back to the UI
                                // thread. Failures here are logged and leave the placeholder Image
                                // empty.
                                ThreadPool.QueueUserWorkItem(
                                    delegate
                                    {
                                        try
                                        {
                                            // The relay service returns a file name for the
                                            // address; the thumbnail is then downloaded from the
                                            // uploads URL into the Temp folder under that name.
                                            string filename    = clientSvc.GetWebsiteThumbnail(url, -1, -1, -1, -1);
                                            string downloadURL = System.Configuration.ConfigurationManager.AppSettings["UploadsUrl"] + filename;
                                            string tempDir     = Registry.WorkingDir + "Temp";
                                            if(!Directory.Exists(tempDir))
                                                Directory.CreateDirectory(tempDir);
                                            string downloadTarget = tempDir                           + "\\" + Path.GetFileName(filename);
                                            var client = new WebClient();
                                            client.Proxy.Credentials = CredentialCache.DefaultCredentials;
                                            client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                                            client.DownloadFile(new Uri(downloadURL), downloadTarget);
                                            Dispatcher.Invoke(new Action(delegate
                                                              {
                                                                  try
                                                                  {
                                                                      // The whole file is copied into memory so the file
                                                                      // stream can be closed at once while the BitmapImage
                                                                      // keeps reading from the MemoryStream. After
                                                                      // SetLength, GetBuffer returns a buffer at least
                                                                      // that long to read into.
                                                                      var memoryStream = new System.IO.MemoryStream();
                                                                      var imageStream =
                                                                          new System.IO.FileStream(downloadTarget,
                                                                                                   System.IO.FileMode.
                                                                                                       Open,
                                                                                                   System.IO.FileAccess.
                                                                                                       Read);
                                                                      memoryStream.SetLength(imageStream.Length);
                                                                      imageStream.Read(memoryStream.GetBuffer(), 0, (int)imageStream.Length);
                                                                      memoryStream.Flush();
                                                                      imageStream.Close();
                                                                      var src = new BitmapImage();
                                                                      src.BeginInit();
                                                                      src.StreamSource = memoryStream;
                                                                      src.EndInit();
                                                                      image.Source = src;
                                                                      image.Width = Registry.Settings.ImagePreviewWidth;
                                                                      image.Height = Registry.Settings.ImagePreviewHeight;
                                                                      image.Cursor = Cursors.Hand;
                                                                      // The tooltip shows the same bitmap at its natural
                                                                      // size, while the inline preview is scaled to the
                                                                      // configured width and height.
                                                                      image.ToolTip = new Image { Source = src };
                                                                      // Clicking the preview opens a viewer window owned
                                                                      // by the main window. Its Save button copies the
                                                                      // downloaded temp file to the chosen path. File.Copy
                                                                      // without overwrite fails when the target already
                                                                      // exists, and that failure shows "Unable to save
                                                                      // file.".
                                                                      image.MouseLeftButtonDown +=
                                                                          delegate(object imageSender,
                                                                                   MouseButtonEventArgs imageparms)
                                                                          {
                                                                              var window = new Window();
                                                                              var container = new Grid();
                                                                              var imageControl = new Image();
                                                                              imageControl.Source = src;
                                                                              var buttonControl = new Button();
                                                                              buttonControl.Width = 120;
                                                                              buttonControl.Height = 25;
                                                                              buttonControl.HorizontalAlignment = HorizontalAlignment.Right;
                                                                              buttonControl.VerticalAlignment = VerticalAlignment.Bottom;
                                                                              buttonControl.Margin = new Thickness(10);
                                                                              buttonControl.Opacity = 0.5;
                                                                              buttonControl.Content = "Save Image";
                                                                              buttonControl.Click +=
                                                                                  delegate(object buttonSender,
                                                                                           RoutedEventArgs buttonParms)
                                                                                  {
                                                                                      var saveImageDialog = new SaveFileDialog();
                                                                                      bool? dialogResult = saveImageDialog.ShowDialog();
                                                                                      if((dialogResult != null)
                                                                                         && (bool)dialogResult)
                                                                                      {
                                                                                          try
                                                                                          {
                                                                                              File.Copy(downloadTarget,
                                                                                                        saveImageDialog
                                                                                                            .FileName);
                                                                                          }
                                                                                          catch(Exception ex)
                                                                                          {
                                                                                              HelperFunctions.LogException(ex);
                                                                                              Registry.MainWindow.SetDropDownMessage("Unable to save file.", Colors.White, Colors.Red, 5000);
                                                                                          }
                                                                                      }
                                                                                  };
                                                                              // Keeps the semi-transparent Save button drawn above
                                                                              // the scrolling image, which shares its grid cell.
                                                                              Panel.SetZIndex(buttonControl, 1);
                                                                              var scroller = new ScrollViewer();
                                                                              scroller.Content = imageControl;
                                                                              scroller.HorizontalScrollBarVisibility =
                                                                                  ScrollBarVisibility.Auto;
                                                                              scroller.VerticalScrollBarVisibility =
                                                                                  ScrollBarVisibility.Auto;
                                                                              container.Children.Add(scroller);
                                                                              container.Children.Add(buttonControl);
                                                                              window.Title = "GARSARA Image Viewer";
                                                                              window.Content = container;
                                                                              // The viewer copies the main window's size and is
                                                                              // centred over it.
                                                                              window.Width = Registry.MainWindow.Width;
                                                                              window.Height = Registry.MainWindow.Height;
                                                                              window.Owner = Registry.MainWindow;
                                                                              window.WindowStartupLocation =
                                                                                  WindowStartupLocation.CenterOwner;
                                                                              window.Show();
                                                                          };
                                                                  }
                                                                  catch(Exception ex)
                                                                  {
                                                                      HelperFunctions.LogException(ex);
                                                                  }
                                                              })
                                                );
                                        }
                                        catch(Exception ex)
                                        {
                                            HelperFunctions.LogException(ex);
                                        }
                                    }
                                );
                            }
                        // The link is styled like the surrounding text but one point larger and
                        // blue. hp_Click opens the address stored in Tag.
                        hp.FontFamily    = messageRun.FontFamily;
                        hp.FontSize      = messageRun.FontSize + 1;
                        hp.FontStyle     = messageRun.FontStyle;
                        hp.TextDecorations = messageRun.TextDecorations;
                        hp.Foreground    = new SolidColorBrush(Colors.Blue);
                        hp.Click        += hp_Click;
                        hp.Tag           = matches[count].Groups[1].Value;
                        para.Inlines.Add(hp);
                    }

                    #endregion

                    count++;
                }
                // The paragraph is added only after all its runs, links and placeholders are in
                // place; preview images are filled in later.
                _incomingTB.Document.Blocks.Add(para);

                if((_scrollMessagesCB.IsChecked != null) && (bool)_scrollMessagesCB.IsChecked)
                    _messageScroller.ScrollToBottom();
                if(!AssociatedTab.IsSelected)
                {
                    AssociatedSelector.FlashUnderline();
                    Registry.MainWindow.SetClickableNotification("New message received from " + AssociatedClient.DisplayName, Colors.White, Colors.OrangeRed, AssociatedClient.Username, AssociatedSelector);
                }
                if(!Registry.MainWindow.IsVisible)
                    if(Registry.Settings.ShowNewMessagePopup)
                    {
                        var popup = new PopupWindow();
                        popup.ShowWindow(10, message, info, AssociatedClient);
                    }

                // The sound plays only when the main window is not in the foreground, the message
                // is not the local user's own, and this pane's sound checkbox is checked.
                if((HelperFunctions.GetForegroundWindow() != Registry.MainWindow.WindowHandle)
                   && (message.SenderLogon != Registry.Username) && PlaySound)
                    HelperFunctions.PlayMessageSound();
            }
            catch(Exception ex)
            {
                HelperFunctions.LogException(ex);
            }
        }

        void hp_Click(object sender, RoutedEventArgs e)
        {
            var hp = sender as Hyperlink;
            try
            {
                // Links come from other users, so only web addresses are opened, never a local file.
                string url = hp.Tag.ToString();
                Uri uri;
                if(Uri.TryCreate(url.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + url : url, UriKind.Absolute, out uri)
                   && (uri.Scheme != Uri.UriSchemeFile))
                    Process.Start(uri.AbsoluteUri);
            }
            catch { }
        }

        /// <summary>
        /// Fetches the requested address through GARSARASvc's GetWebStream and shows the returned
        /// bytes in the browser from a stream. Any failure is swallowed.
        /// </summary>
        void browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            try
            {
                var           webBrowser = sender as WebBrowser;
                var           client     = new GARSARASvc.ServiceSoapClient();
                byte[]        data       = client.GetWebStream(e.Uri.ToString());
                webBrowser.NavigateToStream(new System.IO.MemoryStream(data));
            }
            catch {}
        }

        /// <summary>
        /// Uses reflection to read the WPF WebBrowser's private "_axIWebBrowser2" field and set
        /// "Silent" on the object it holds. When the field is not found or is still null, the
        /// method returns without changing anything.
        /// </summary>
        public void SuppressScriptErrors(WebBrowser wb, bool Hide)
        {
            FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField(
                "_axIWebBrowser2",
                BindingFlags.Instance | BindingFlags.NonPublic
            );
            if(fiComWebBrowser == null)
                return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if(objComWebBrowser == null)
                return;
            objComWebBrowser.GetType()
                            .InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }

        #region IMessageListener Members

        /// <summary>
        /// Handles three local message types. A changed user profile restyles the outgoing box. A
        /// failed send of a room message is shown in the main pane. Changed options reapply
        /// contact-image visibility.
        /// </summary>
        public void NotifyLocalMessage(LocalMessage message)
        {
            Dispatcher.Invoke(new Action(delegate
                              {
                                  if(message.MessageType == LocalMessageTypes.MY_INFO_CHANGED)
                                      SetOutgoingTB();

                                  // The "is" test already rejects null, so the null check before
                                  // it changes nothing in the result.
                                  if((message.MessageType == LocalMessageTypes.CONNECTION_FAULTED)
                                     && (message.MessageData != null)
                                     && (message.MessageData is GARSARAMessage))
                                  {
                                    var garsaraMessage = message.MessageData as GARSARAMessage;
                                      if(garsaraMessage.MessageType == MessageTypes.GLOBAL_MESSAGE && IsMainWindow) ReceiveFailedTextMessage(garsaraMessage);
                                  }
                                  if(message.MessageType == LocalMessageTypes.SYSTEM_OPTIONS_CHANGED)
                                      _contactInfo.HasImage = Registry.Settings.ShowContactImages;
                              })
            );
        }

        #endregion

        /// <summary>
        /// At most one typing notice is sent per 4 seconds: a room notice in the main pane, a
        /// private one otherwise. Ctrl+Return inserts a line break. A bare Return sends the
        /// message. Other keys with modifiers, such as Shift+Return, only count as typing.
        /// </summary>
        void OnOutgoingKeyUp(object sender, KeyEventArgs e)
        {
            TimeSpan timeSpan = DateTime.Now - _lastType;
            if(timeSpan.TotalSeconds > 4)
            {
                _lastType = DateTime.Now;
                if(IsMainWindow)
                    Registry.Engine.SendMessageToServer(
                        new GARSARAMessage
                        {
                            SenderLogon = Registry.Username,
                            MessageType = MessageTypes.USER_TYPING_GLOBAL
                        }
                    );
                else
                    Registry.Engine.SendMessageToServer(
                        new GARSARAMessage
                        {
                            SenderLogon = Registry.Username,
                            ReceiverLogon = AssociatedClient.Username,
                            MessageType = MessageTypes.USER_TYPING_PRIVATE
                        }
                    );
            }
            // After inserting the break, the caret is moved to the end of the document.
            if((e.Key == Key.Return) && (e.KeyboardDevice.Modifiers == ModifierKeys.Control))
            {
                _outgoingTB.CaretPosition.InsertLineBreak();
                _outgoingTB.CaretPosition = _outgoingTB.CaretPosition.DocumentEnd;
            }
            else if((e.Key == Key.Return) && (e.KeyboardDevice.Modifiers == ModifierKeys.None))
            {
                // By KeyUp the Return press has already added a line break. The text from the
                // start to the caret is selected and its last two characters, that break, are cut.
                // Example: "hi" plus Return reads as "hi\r\n" and becomes "hi".
                TextPointer start = _outgoingTB.CaretPosition.DocumentStart;
                TextPointer end = _outgoingTB.CaretPosition;
                _outgoingTB.Selection.Select(start, end);
                _outgoingTB.Selection.Text = _outgoingTB.Selection.Text.Remove(_outgoingTB.Selection.Text.Length - 2, 2);
                
                // The whole box is then read, so text after the caret is sent too. Leading and
                // trailing whitespace is trimmed.
                _outgoingTB.SelectAll();
                string msg     = _outgoingTB.Selection.Text;
                var message = new GARSARAMessage();
                if(IsMainWindow)
                {
                    message.MessageType = MessageTypes.GLOBAL_MESSAGE;
                    message.SenderLogon = Registry.Username;
                    message.Message     = msg.Trim();
                }
                else
                {
                    message.MessageType    = MessageTypes.PRIVATE_MESSAGE;
                    message.SenderLogon    = Registry.Username;
                    message.ReceiverLogon  = AssociatedClient.Username;
                    message.Message        = msg.Trim();
                }
                // The box is emptied and restyled before the empty check, so a blank Return still
                // resets it without sending anything.
                _outgoingTB.Selection.Text = "";
                _outgoingTB.Selection.ClearAllProperties();
                SetOutgoingTB();

                if(((message.Message as String).Trim()) == "")
                    return;
                Registry.Engine.SendMessageToServer(message);
            }
        }

        /// <summary>
        /// Shows a room message that could not be sent, in the same layout as ReceiveTextMessage
        /// but styled with Registry.MyInfo, stamped with local time and shown without image
        /// previews. A resend link holds the original message. Registry.MyInfo must be non-null,
        /// because its colour and fonts are read directly.
        /// </summary>
        void ReceiveFailedTextMessage(GARSARAMessage message)
        {
            if(message == null)
                return;
            GARSARALocalClient info        = Registry.MyInfo;
            var           para        = new Paragraph();
            var           introForeColor = new SolidColorBrush(Colors.Red);
            var           messageForeColor = new SolidColorBrush(info.UserColor);

            string timeStamp = "";
            if(Registry.Settings.ShowMessageTimeStamps)
                timeStamp += "<" + DateTime.Now + "> ";
            var introRun = new Run(timeStamp + " Unable to send message:\r\n");
            introRun.FontFamily = new FontFamily(Registry.Settings.SystemFontFamily);
            introRun.FontSize = Registry.Settings.SystemFontSize;
            if(Registry.Settings.IsSystemFontBold)
                introRun.FontWeight = FontWeights.Bold;
            if(Registry.Settings.IsSystemFontItalics)
                introRun.FontStyle = FontStyles.Italic;
            introRun.Foreground = introForeColor;
            para.Inlines.Add(introRun);

            string messageStr = message.Message as String;

            #region URL Detection

            // Same address splitting and interleaving as in ReceiveTextMessage: m.Value is
            // replaced by the marker, and link i follows text piece i.
            var    delim = new[] { "~!~@delim@~!~" };
            var r     = new Regex("(?:^|[\\s\\[\\]\\}\\{\\(\\)\\'\\\"<>])((?:(?:https?|gopher|ftp|file|irc):\\/\\/|www\\.)[a-zA-Z0-9\\.\\-=;&%\\?]+(?:\\/?[a-zA-Z0-9\\.\\-=;:'{}><,~`*_!@^#$|+&%\\?]*)*)");
            MatchCollection matches = r.Matches(messageStr);
            foreach(Match m in matches)
                messageStr = messageStr.Replace(m.Value, delim[0]);
            string[] messageArr = messageStr.Split(delim, StringSplitOptions.None);

            #endregion

            int count = 0;
            foreach(string item in messageArr)
            {
                var messageRun = new Run(item);
                messageRun.FontFamily = Registry.MyInfo.FontFace;
                messageRun.FontSize = Registry.MyInfo.FontSize;
                if(Registry.MyInfo.IsFontBold)
                    messageRun.FontWeight = FontWeights.Bold;
                if(Registry.MyInfo.IsFontItalics)
                    messageRun.FontStyle = FontStyles.Italic;
                messageRun.Foreground = messageForeColor;
                para.Inlines.Add(messageRun);

                #region Create URL Link

                if(count < matches.Count)
                {
                    var hp =
                        new Hyperlink(
                            new Run(matches[count].Value)
                            );
                    hp.FontFamily = messageRun.FontFamily;
                    hp.FontSize = messageRun.FontSize + 1;
                    hp.FontStyle = messageRun.FontStyle;
                    hp.TextDecorations = messageRun.TextDecorations;
                    hp.Foreground = new SolidColorBrush(Colors.Blue);
                    hp.Click += hp_Click;
                    hp.Tag = matches[count].Groups[1].Value;
                    para.Inlines.Add(hp);
                }

                #endregion

                count++;
            }
            // The failed message object itself is kept in Tag, so resending sends exactly what
            // failed.
            var resendLink = new Hyperlink(new Run("\r\n\r\nClick here to resend"));
            resendLink.FontFamily = introRun.FontFamily;
            resendLink.FontStyle = introRun.FontStyle;
            resendLink.FontSize = introRun.FontSize;
            resendLink.TextDecorations = introRun.TextDecorations;
            resendLink.Foreground = new SolidColorBrush(Colors.Blue);
            resendLink.Click += resendLink_Click;
            resendLink.Tag = message;
            para.Inlines.Add(resendLink);
            _incomingTB.Document.Blocks.Add(para);

            if ((_scrollMessagesCB.IsChecked != null) && (bool)_scrollMessagesCB.IsChecked)
                _messageScroller.ScrollToBottom();
            // The notification wording is the same as for a received message.
            if (!AssociatedTab.IsSelected)
            {
                AssociatedSelector.FlashUnderline();
                Registry.MainWindow.SetClickableNotification("New message received from " + AssociatedClient.DisplayName, Colors.White, Colors.OrangeRed, AssociatedClient.Username, AssociatedSelector);
            }
        }

        /// <summary>
        /// Sends the same message object again. The link stays active, so every click sends another
        /// copy.
        /// </summary>
        void resendLink_Click(object sender, RoutedEventArgs e)
        {
            var link    = sender as Hyperlink;
            var message = link.Tag as GARSARAMessage;
            Registry.Engine.SendMessageToServer(message);
        }

        #region Toolbar

        /// <summary>
        /// Refuses to clear while any upload or download is counted, because their progress runs
        /// and links live in the history's paragraphs. Any exception while clearing is swallowed.
        /// </summary>
        void OnClearMessages(object sender, MouseButtonEventArgs e)
        {
            Dispatcher.Invoke(new Action(delegate
            {
                try
                {
                    if(_ongoingXferCount > 0)
                    {
                        MessageBox.Show(
                            "There are ongoing file transfers, please wait until they are completed to clear messages.",
                            "GARSARA", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    _incomingTB.Document.Blocks.Clear();
                }
                catch {}
            }));
        }

        /// <summary>
        /// Each chosen file gets its own SendFile call, and so its own pool thread and history
        /// entry.
        /// </summary>
        void OnSendFile(object sender, MouseButtonEventArgs e)
        {
            var fileDialog = new OpenFileDialog();

            fileDialog.Multiselect = true;
            bool? dialogResult = fileDialog.ShowDialog();
            if((dialogResult != null) && ((bool)dialogResult))
                foreach(string filePath in fileDialog.FileNames)
                    SendFile(filePath);
        }

        /// <summary>
        /// The UI elements are created on the calling thread, and the work runs on a pool thread. A
        /// file is rejected above 15728640 bytes (15 × 1024 × 1024). Its MD5 hex string identifies
        /// the upload. The parts go to GARSARASvc, and finally a room or private file-transfer
        /// message announces the file under md5 plus ".zip".
        /// </summary>
        void SendFile(string filePath)
        {
            var           pb              = new ProgressBar();
            var           para            = new Paragraph();
            var           introForeColor  = new SolidColorBrush(Colors.Red);

            var timeStamp = "";
            if(Registry.Settings.ShowMessageTimeStamps)
                timeStamp += "<" + DateTime.Now + "> ";
            var introRun = new Run(timeStamp + " Sending File:\r\n" + filePath + "\r\n");
            introRun.FontFamily = new FontFamily(Registry.Settings.SystemFontFamily);
            introRun.FontSize   = Registry.Settings.SystemFontSize;
            if(Registry.Settings.IsSystemFontBold)
                introRun.FontWeight = FontWeights.Bold;
            if(Registry.Settings.IsSystemFontItalics)
                introRun.FontStyle = FontStyles.Italic;
            introRun.Foreground = introForeColor;

            var sizeIntroRun = new Run("\r\nFile Size: ");
            var sizeRun     = new Run("");
            var speedRunIntro = new Run("\r\nTransfer Speed: ");
            var speedRun    = new Run("0KBs");
            var elapsedIntroRun = new Run("\r\nTime elapsed: ");
            var elapsedRun  = new Run("");
            var leftIntroRun = new Run("\r\nTime left: ");
            var leftRun     = new Run("");
            // A plain Run with a hand cursor and a MouseDown handler serves as the cancel control;
            // it is not a Hyperlink.
            var cancelRun   = new Run("\r\nCancel Transfer");
            cancelRun.Cursor     = Cursors.Hand;
            cancelRun.Foreground = new SolidColorBrush(Colors.Blue);

            // Added only after a successful upload. It resends the announcement, not the file.
            var resendRun = new Run("\r\nResend");
            resendRun.Cursor = Cursors.Hand;
            resendRun.Foreground = new SolidColorBrush(Colors.Blue);

            pb.Width = 200;
            pb.Height = 5;
            pb.Maximum = 100;
            pb.Minimum = 0;

            ThreadPool.QueueUserWorkItem(
                delegate
                {
                    try
                    {
                        var fileInfo        = new FileInfo(filePath);
                        string md5             = "";
                        MD5CryptoServiceProvider chksumMD5    = new MD5CryptoServiceProvider();
                        // This early return happens before the counter is incremented, so the
                        // transfer count is unaffected.
                        if(fileInfo.Length > 15728640)
                        {
                            MessageBox.Show(
                                "Please select a file smaller than 15 MB\r\n" + filePath, "GARSARA Send File Error",
                                MessageBoxButton.OK, MessageBoxImage.Error
                            );
                            return;
                        }
                        #region trigger event

                        FileStream inputStream = null;
                        try
                        {
                            // From here on, every exit, including the second size check,
                            // cancellation and errors, passes through the finally block. That
                            // block decrements the counter and clears the drop-down message.
                            Interlocked.Increment(ref _ongoingXferCount);
                            // The drop-down message is keyed "_upload_" plus the file name, and
                            // the finally block clears it with the same key.
                            Registry.MainWindow.SetDropDownMessage(string.Format("Sending File To Server: {0}", fileInfo.Name), string.Format("_upload_{0}", fileInfo.Name));
                            GARSARAMessage garsaraMessage = null;
                            // Set by the cancel run's handler on the UI thread and read by the
                            // upload loop after each part. Cancelling takes effect only once the
                            // current part's call returns.
                            bool       cancel     = false;


                            #region work

                            if(fileInfo.Length > 15728640)
                            {
                                MessageBox.Show(
                                    "Please select a file smaller than 15 MB\r\n" + filePath, "GARSARA Send File Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error
                                );
                                return;
                            }
                                
                            inputStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                            // Hashing reads the stream to its end. The loop below seeks to
                            // totalBytesRead before every read, so it starts from offset 0
                            // regardless.
                            byte[]          hash        = chksumMD5.ComputeHash(inputStream);
                            var       sb            = new StringBuilder();
                            // Two lowercase hex digits per byte turn the 16-byte MD5 digest into a
                            // 32-character string.
                            for(var i = 0; i < hash.Length; i++)
                            {
                                sb.Append(hash[i].ToString("x2"));
                            }
                            md5 = sb.ToString();
                            // Example: a 250,000-byte file is sent as parts at offsets 0, 96000
                            // and 192000 of 96000, 96000 and 58000 bytes. A fourth read returns 0,
                            // a zero-length part is sent and the loop ends, unless the server
                            // reported completion earlier. The whole buffer is always sent;
                            // ExtraInfo3 says how many bytes are valid.
                            int       maxBytesPerPacket = 96000;
                            var bytes    = new byte[maxBytesPerPacket];
                            long      totalBytesRead    = 0;
                            var             bytesRead = 0;
                            DateTime  start             = DateTime.Now;
                            // Invoke is synchronous, so the progress entry exists in the history
                            // before the first part is sent.
                            Dispatcher.Invoke(new Action(
                                delegate
                                {
                                    #region stack panel

                                    para.Inlines.Add(introRun);
                                    para.Inlines.Add(pb);
                                    para.Inlines.Add(sizeIntroRun);
                                    para.Inlines.Add(sizeRun);
                                    para.Inlines.Add(speedRunIntro);
                                    para.Inlines.Add(speedRun);
                                    para.Inlines.Add(elapsedIntroRun);
                                    para.Inlines.Add(elapsedRun);
                                    para.Inlines.Add(leftIntroRun);
                                    para.Inlines.Add(leftRun);
                                    para.Inlines.Add(cancelRun);
                                    _incomingTB.Document.Blocks.Add(para);
                                    sizeRun.Text = ((double)fileInfo.Length / 1048576).ToString("0.000MB");

                                    // Cancelling only sets the flag and updates the text; the loop
                                    // notices the flag after the current part finishes.
                                    cancelRun.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                                                           {
                                                               cancel = true;
                                                               cancelRun.Text = "";
                                                               cancelRun.IsEnabled = false;
                                                               leftRun.Text = "Cancelled";
                                                           };
                                    if((_scrollMessagesCB.IsChecked != null) && (bool)_scrollMessagesCB.IsChecked)
                                        _messageScroller.ScrollToBottom();

                                    #endregion
                                })
                                );
                            var client = new GARSARASvc.ServiceSoapClient();
                            var       add            = true;
                            do
                            {
                                #region progressbar update

                                // The update delegate captures seconds and speed as variables. The
                                // values assigned after the send are the ones it shows when
                                // invoked.
                                double         seconds = 0, speed = 0;
                                Action progressBarUpdate = delegate()
                                                           {
                                                               if(!cancel)
                                                               {
                                                                   // Percentage of the file sent. Example: 192000 of
                                                                   // 250000 bytes gives 76.8.
                                                                   pb.Value = (((double)totalBytesRead) * 100) / inputStream.Length;
                                                                   speedRun.Text = speed.ToString("0.00KBs");
                                                                   elapsedRun.Text = new TimeSpan(0, 0, (int)seconds).ToString();
                                                                   leftRun.Text = (new TimeSpan(0, 0, (int) ((fileInfo.Length - totalBytesRead)/(speed*1024)))).ToString();
                                                               }
                                                           };

                                #endregion

                                // Seeking to the running offset makes each part start exactly
                                // where the previous one ended.
                                inputStream.Seek(totalBytesRead, SeekOrigin.Begin);
                                bytesRead = inputStream.Read(bytes, 0, maxBytesPerPacket);

                                var message = new GARSARAMessage();
                                {
                                    message.MessageType    = MessageTypes.FILE_XFER_PART_REQUEST;
                                    message.Message        = bytes;
                                    message.ExtraInfo1     = md5;
                                    message.ExtraInfo2     = totalBytesRead;
                                    message.ExtraInfo3     = bytesRead;
                                    // True only until the first successful call, after which every
                                    // later part carries false.
                                    message.ExtraInfo4     = add;
                                }
                                // The offset is advanced before sending, so the progress shown
                                // after this part already includes its bytes.
                                totalBytesRead += bytesRead;
                                // sendTries starts at 1, and a failure raises it to 2 and retries.
                                // A second failure raises it to 3 and rethrows, so each part gets
                                // at most two calls before the transfer ends with "Transfer
                                // Error.".
                                var sendTries = 1;
                                var exception = false;
                                do
                                {
                                    try
                                    {
                                        garsaraMessage = client.HandleServerMessage(message);
                                        add        = false;
                                        exception  = false;
                                    }
                                    catch
                                    {
                                        sendTries++;
                                        exception = true;
                                        if(sendTries >= 3)
                                            throw;
                                    }
                                } while (exception && (sendTries < 3));
                                DateTime  current = DateTime.Now;
                                TimeSpan        ts        = current - start;
                                seconds        = ts.TotalSeconds;
                                // Average KB/s since the upload began: total bytes sent, divided
                                // by seconds, divided by 1024.
                                speed          = (totalBytesRead / seconds);
                                speed          = speed / 1024;
                                Dispatcher.Invoke(progressBarUpdate);
                                // A reply whose ExtraInfo1 is boolean true means the server has
                                // finished. The bar is set to 100 and the loop ends without
                                // sending more parts.
                                if((garsaraMessage != null) && (garsaraMessage.ExtraInfo1 != null)
                                   && (garsaraMessage.ExtraInfo1 is bool) && ((bool)garsaraMessage.ExtraInfo1))
                                {
                                    Dispatcher.Invoke(new Action(delegate
                                                      {
                                                          pb.Value = 100;
                                                      })
                                        );
                                    break;
                                }
                                // A cancel closes the file and returns. The finally block still
                                // runs, but no announcement is sent, so receivers never see the
                                // file.
                                if(cancel)
                                {
                                    inputStream.Close();
                                    return;
                                }
                            } while(bytesRead > 0);
                            inputStream.Close();
                            Dispatcher.Invoke(new Action(delegate
                                              {
                                                  leftRun.Text = "Completed";
                                                  cancelRun.Text = "";
                                                  cancelRun.IsEnabled = false;
                                              })
                                );

                            #endregion

                            // The announcement is sent whether the loop ended with a zero-byte
                            // read or with the server's completion reply.
                            var newMessage = new GARSARAMessage();
                            newMessage.SenderLogon = Registry.Username;
                            if (IsMainWindow)
                                newMessage.MessageType = MessageTypes.GLOBAL_FILE_XFER;
                            else
                            {
                                newMessage.MessageType = MessageTypes.PRIVATE_FILE_XFER;
                                newMessage.ReceiverLogon = AssociatedClient.Username;
                            }
                            newMessage.ExtraInfo1 = fileInfo.Name;
                            newMessage.ExtraInfo2 =
                                ((double)fileInfo.Length / 1048576).ToString("0.000MB");
                            // Receivers append this value to UploadsUrl to build the download
                            // address in ReceiveFileTransfer.
                            newMessage.ExtraInfo3 = md5 + ".zip";
                            newMessage.ExtraInfo4 = fileInfo.Length;

                            Registry.Engine.SendMessageToServer(newMessage);
                            // The resend run sends this same announcement object again on each
                            // click; no data is uploaded again.
                            Dispatcher.Invoke(new Action(delegate
                            {
                                para.Inlines.Add(resendRun);
                                resendRun.MouseDown += delegate(object sender, MouseButtonEventArgs e)
                                {
                                    Registry.Engine.SendMessageToServer(newMessage);
                                };
                            }));

                            #endregion
                        }
                        catch(Exception ex)
                        {
                            // Any failure in reading, hashing or sending marks the entry "Transfer
                            // Error." and removes the cancel control.
                            Dispatcher.Invoke(new Action(
                                delegate
                                {
                                    leftRun.Text = "Transfer Error.";
                                    cancelRun.Text = "";
                                    cancelRun.IsEnabled = false;
                                })
                            );
                            Registry.MainWindow.SetDropDownMessage(
                                string.Format("Error sending file to server: {0}", fileInfo.Name), Colors.White,
                                Colors.Red, 5000
                            );
                            HelperFunctions.LogException(ex);
                        }
                        finally
                        {
                            if(inputStream != null)
                                inputStream.Close();
                            Registry.MainWindow.ClearDropDownMessage(string.Format("_upload_{0}", fileInfo.Name));
                            Interlocked.Decrement(ref _ongoingXferCount);
                        }
                    }
                    catch(Exception ex)
                    {
                        HelperFunctions.LogException(ex);
                        Registry.MainWindow.SetDropDownMessage("Errr, you can't do that!", Colors.White, Colors.Red, 5000);
                    }
                }
            );
        }

        /// <summary>
        /// Sends every dropped file through SendFile. A drop without file data gives null items,
        /// which fails in the loop and shows the error message.
        /// </summary>
        void OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                var items = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                foreach(string item in items)
                    SendFile(item);
            }
            catch(Exception ex)
            {
                HelperFunctions.LogException(ex);
                Registry.MainWindow.SetDropDownMessage("Errr, you can't do that!", Colors.White, Colors.Red, 5000);
            }
        }

        /// <summary>
        /// Accepts every drag so that OnDrop is always reached; OnDrop itself decides what to do
        /// with non-file data.
        /// </summary>
        void OnDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.All;
            e.Handled = true;
        }

        /// <summary>
        /// Stores this contact's sound choice in the settings, keyed by the contact's username.
        /// </summary>
        void OnSoundChk(object sender, RoutedEventArgs e)
        {
            Registry.Settings.UpdateSoundList(AssociatedClient.Username, _playSoundChk.IsChecked.Value);
        }

        /// <summary>
        /// Reads IsChecked.Value, so the checkbox must never be left in the indeterminate state.
        /// </summary>
        public bool PlaySound
        {
            get => _playSoundChk.IsChecked.Value;
            set => _playSoundChk.IsChecked = value;
        }

        #endregion

        /// <summary>
        /// Opens a web search for the selected history text in the default browser. The text is
        /// escaped as URI data, and any failure is ignored.
        /// </summary>
        void OnSearchGoogleClick(object sender, RoutedEventArgs e)
        {
            string query = _incomingTB.Selection.Text;
            try
            {
                Process.Start("http://www.google.com/#q=" + Uri.EscapeDataString(query));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the selected history text to the clipboard. Clipboard errors, such as the
        /// clipboard being busy, are swallowed.
        /// </summary>
        void OnCopy(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(_incomingTB.Selection.Text);
            }
            catch {}
        }

        /// <summary>
        /// Marking the event handled stops the context menu from opening when the selection is
        /// empty or whitespace only.
        /// </summary>
        void OnContextOpening(object sender, ContextMenuEventArgs e)
        {
            if(_incomingTB.Selection.Text.Trim() == "")
                e.Handled = true;
        }

        /// <summary>
        /// Opens a dictionary web page for the selected text in the default browser, escaped as URI
        /// data; failures are ignored.
        /// </summary>
        void OnDefineClick(object sender, RoutedEventArgs e)
        {
            string query = _incomingTB.Selection.Text;
            try
            {
                Process.Start("http://dictionary.reference.com/browse/" + Uri.EscapeDataString(query));
            }
            catch
            {
            }
        }
    }
}
