/*
 * Runs the client's main window around the server's replies, which arrive through
 * NotifyServerMessage and are handled on the dispatcher thread. A USER_LOGON_SUCCESS reply builds
 * Registry.MyInfo, swaps the login view for the chat layout and starts two timers that poll for
 * queued messages and for the online list. Each contact is one GARSARALocalClient tied both ways
 * to a selector, a tab and a chat control, and _contacts finds the selector by name. Banners in
 * the drop-down panel report events and go away by key, by timer or by click. The tray menu
 * toggles the popup settings, which come back to the window as SYSTEM_OPTIONS_CHANGED.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using TellaRix.Controls;
using TellaRix.GARSARASvc;
using TellaRix.HelperClasses;

namespace TellaRix.Windows
{
    /// <summary>
    /// Shows the login view, then the chat layout: selectors beside a tab control holding the
    /// global chat, the profile, the settings and a tab per contact. It polls the server for
    /// queued messages and for the contact list; closed, it ends the program before logon and
    /// hides to the tray after it.
    /// </summary>
    public partial class MainClientWindow : IMessageListener
    {
        // Contact selectors by trimmed, lower-cased username.
        private readonly Dictionary<string, BackgroundTextBlock> _contacts = new Dictionary<string, BackgroundTextBlock>();
        // Banners that stay until they are cleared, by key.
        private readonly Dictionary<string, Border> _dropDowns = new Dictionary<string, Border>();
        /// <summary>
        /// Asks for queued messages on each tick; its interval is set and the timer started only in
        /// OnLogonSuccess.
        /// </summary>
        private readonly DispatcherTimer _retrieveTimer = new DispatcherTimer();
        /// <summary>
        /// Asks for the online user list on each tick; like the retrieve timer, it only runs after
        /// logon.
        /// </summary>
        private readonly DispatcherTimer _refreshTimer = new DispatcherTimer();
        private readonly System.Windows.Forms.NotifyIcon _trayIcon = new System.Windows.Forms.NotifyIcon();
        /// <summary>
        /// Set by ShutdownApplication, so that the close Application.Shutdown causes goes through
        /// OnClosing uncancelled instead of hiding the window.
        /// </summary>
        private bool _shuttingDown;

        public MainClientWindow()
        {
            Registry.MainWindow = this;
            InitializeComponent();
            // Setting AssociatedTab also stores each selector in its tab's Tag, which
            // OnTabSelectionChanged casts; a tab without one would throw a NullReferenceException
            // there.
            _globalSelector.AssociatedTab = _globalTab;
            _profileSelector.AssociatedTab = _profileTab;
            _settingsSelector.AssociatedTab = _settingsTab;
            _globalChat.AssociatedTab = _globalTab;
            _globalChat.AssociatedSelector = _globalSelector;
            _settingsView.RestoreOptions();

            _retrieveTimer.Tick += delegate
            {
                // The answer comes back as SERVER_DBMESSAGES_REPONSE, which NotifyServerMessage
                // unpacks.
                Registry.Engine.SendMessageToServer(new GARSARAMessage { MessageType = MessageTypes.USER_REQUEST_MESSAGES });
            };
            _refreshTimer.Tick += delegate
            {
                Registry.Engine.SendMessageToServer(new GARSARAMessage { MessageType = MessageTypes.USER_REQUEST_USERLIST });
            };

            // The items live in Registry and must exist before ApplySettings, below, sets their
            // Checked state; OnTrayMenuClick reads all three back.
            Registry.PopupTrayMenuNewUser = new System.Windows.Forms.MenuItem("Contact comes online", OnTrayMenuClick);
            Registry.PopupTrayMenuLeavingUser = new System.Windows.Forms.MenuItem("Contact goes offline", OnTrayMenuClick);
            Registry.PopupTrayMenuNewMessage = new System.Windows.Forms.MenuItem("New message", OnTrayMenuClick);
            Registry.PopupTrayMenu = new System.Windows.Forms.MenuItem("Popups", new[]
                {
                    Registry.PopupTrayMenuNewUser, Registry.PopupTrayMenuLeavingUser, Registry.PopupTrayMenuNewMessage
                });
            _trayIcon.Icon = System.Drawing.SystemIcons.Application;
            _trayIcon.Text = Title;
            _trayIcon.ContextMenu = new System.Windows.Forms.ContextMenu(new[] { Registry.PopupTrayMenu });
            // Brings back a window that OnClosing hid to the tray.
            _trayIcon.DoubleClick += delegate { ShowMainWindow(); };
            _trayIcon.Visible = true;

            // Restores the bounds that ShutdownApplication saved.
            Left = Registry.Settings.LastWindowX;
            Top = Registry.Settings.LastWindowY;
            Width = Registry.Settings.LastWindowWidth;
            Height = Registry.Settings.LastWindowHeight;
            ApplySettings();
            // Registered last, once the controls and tray items its handlers touch are built.
            Registry.RegisterListener(this);
        }

        public IntPtr WindowHandle
        {
            // A new helper on each call; Handle is IntPtr.Zero until the window has been shown and
            // its native window exists.
            get { return new WindowInteropHelper(this).Handle; }
        }

        #region IMessageListener Members

        public void NotifyServerMessage(GARSARAMessage message)
        {
            // This branch stays on the calling thread: each inner message comes back into this
            // method, and those of the kinds below are then handled on the dispatcher. A reply
            // holding three messages makes three NotifyListeners calls.
            if (message.MessageType == MessageTypes.SERVER_DBMESSAGES_REPONSE)
            {
                // Each queued message goes to the listeners as if it had come alone.
                foreach (GARSARAMessage queued in (List<GARSARAMessage>)message.Message)
                    Registry.NotifyListeners(queued);
                return;
            }
            // Invoke blocks the calling thread until the UI thread has run the delegate, because
            // the controls can only be touched there. Message types not named in the switch are
            // ignored.
            Dispatcher.Invoke(new Action(delegate
            {
                switch (message.MessageType)
                {
                    case MessageTypes.USER_LOGON_SUCCESS:
                        OnLogonSuccess(message.Message as GARSARAMember);
                        break;
                    case MessageTypes.SERVER_USERLIST_RESPONSE:
                        UpdateContactList((List<GARSARAMember>)message.Message);
                        break;
                    case MessageTypes.SERVER_PROFILE_RESPONSE:
                        // Only the user's own profile is taken, and SenderLogon names whose it is.
                        // The return leaves only the delegate, which ends the handling just as
                        // well.
                        if (message.SenderLogon.Trim().ToLower() != Registry.MyInfo.Username)
                            return;
                        Registry.MyInfo.MemberObject = message.Message as GARSARAMember;
                        _globalChat.AssociatedClient = Registry.MyInfo;
                        Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.MY_INFO_CHANGED });
                        break;
                    case MessageTypes.SERVER_PROFILE_IMAGE_RESPONSE:
                        // For images, ReceiverLogon names whose image it is, unlike profiles,
                        // which use SenderLogon.
                        if (message.ReceiverLogon.Trim().ToLower() != Registry.MyInfo.Username)
                            return;
                        Registry.MyInfo.ImageData = message.Message as byte[];
                        Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.MY_IMAGE_CHANGED });
                        break;
                }
            }));
        }

        public void NotifyLocalMessage(LocalMessage message)
        {
            if (message.MessageType == LocalMessageTypes.SYSTEM_OPTIONS_CHANGED)
                Dispatcher.Invoke(new Action(ApplySettings));
        }

        #endregion

        private void OnLogonSuccess(GARSARAMember member)
        {
            Registry.MyInfo = new GARSARALocalClient
                {
                    MemberObject = member,
                    IsMainWindow = true,
                    AssociatedSelector = _globalSelector,
                    AssociatedTab = _globalTab,
                    AssociatedChatControl = _globalChat
                };
            _globalChat.AssociatedClient = Registry.MyInfo;
            _globalChat.PlaySound = Registry.Settings.HasSound(Registry.MyInfo.Username);
            // The chat layout replaces the login view; from here on OnClosing hides the window
            // instead of ending the program, since MyInfo is set.
            _loginView.Visibility = Visibility.Collapsed;
            _chatLayout.Visibility = Visibility.Visible;
            _globalSelector.IsSelected = true;
            // Attached only after the global tab is selected, so that first selection does not
            // pass through the handler.
            _chatTabs.SelectionChanged += OnTabSelectionChanged;
            Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.MY_INFO_CHANGED });
            // Asks for the user's own image; the SERVER_PROFILE_IMAGE_RESPONSE case stores it in
            // MyInfo.ImageData.
            RequestProfileImage(Registry.MyInfo.Username);
            // The settings hold seconds, so a RetrieveTimerInterval of 2 polls every two seconds.
            _retrieveTimer.Interval = TimeSpan.FromSeconds(Registry.Settings.RetrieveTimerInterval);
            _refreshTimer.Interval = TimeSpan.FromSeconds(Registry.Settings.RefreshtimerInterval);
            _retrieveTimer.Start();
            _refreshTimer.Start();
        }

        #region Contacts

        /// <summary>
        /// Contacts are only ever added, never removed: for example, with ann and bob known and a
        /// list of Bob, Cy and the user, bob is updated, cy is added, both are marked online, and
        /// ann is marked offline but keeps her selector and tab.
        /// </summary>
        private void UpdateContactList(List<GARSARAMember> members)
        {
            var online = new List<string>();
            foreach (GARSARAMember member in members)
            {
                string username = member.Username.Trim().ToLower();
                // The user is not a contact and gets no selector.
                if (username == Registry.MyInfo.Username)
                    continue;
                online.Add(username);
                BackgroundTextBlock selector = GetCLItem(username);
                // AddContact already fills in the selector's texts, so only a known contact needs
                // UpdateContactSelector.
                if (selector == null)
                    selector = AddContact(member);
                else
                    UpdateContactSelector(member);
                SetClientOnline(selector, true, ClientState.ONLINE);
            }
            foreach (KeyValuePair<string, BackgroundTextBlock> contact in _contacts)
                if (!online.Contains(contact.Key))
                    SetClientOnline(contact.Value, false, ClientState.OFFLINE);
        }

        /// <summary>
        /// Builds one contact's client, selector, tab and chat control and links each to the
        /// others, so that any one of them leads to the rest.
        /// </summary>
        private BackgroundTextBlock AddContact(GARSARAMember member)
        {
            var client = new GARSARALocalClient { MemberObject = member };
            var selector = new BackgroundTextBlock { AssociatedClient = client, Margin = new Thickness(2) };
            var tab = new TabItem();
            var chat = new InternalChatControl { AssociatedTab = tab, AssociatedSelector = selector, AssociatedClient = client };
            tab.Content = chat;
            // This also sets tab.Tag to the selector, which OnTabSelectionChanged needs.
            selector.AssociatedTab = tab;
            client.AssociatedSelector = selector;
            client.AssociatedTab = tab;
            client.AssociatedChatControl = chat;
            chat.PlaySound = Registry.Settings.HasSound(client.Username);
            _selectorPanel.Children.Add(selector);
            _chatTabs.Items.Add(tab);
            // The key must be the trimmed, lower-cased form GetCLItem looks up. Dictionary.Add
            // throws on a duplicate, so callers check GetCLItem first.
            _contacts.Add(client.Username, selector);
            // This must come after the Add above, because UpdateContactSelector finds the selector
            // through _contacts.
            UpdateContactSelector(member);
            return selector;
        }

        /// <summary>
        /// The selector of a contact, or null for the user and for unknown names.
        /// </summary>
        public BackgroundTextBlock GetCLItem(string username)
        {
            BackgroundTextBlock selector;
            // The name is trimmed and lower-cased first, so " Bob" finds "bob"; on a miss
            // TryGetValue leaves selector null.
            _contacts.TryGetValue(username.Trim().ToLower(), out selector);
            return selector;
        }

        public void UpdateContactSelector(GARSARAMember member)
        {
            // The member must be a known contact; an unknown name gives a null selector and a
            // NullReferenceException on the next line.
            BackgroundTextBlock selector = GetCLItem(member.Username);
            selector.AssociatedClient.MemberObject = member;
            // Display name and status are read from the client after its member object has been
            // replaced, so they reflect the new member.
            selector.Text = selector.AssociatedClient.DisplayName;
            selector.SubText = selector.AssociatedClient.DisplayStatus;
        }

        public void SetClientOnline(BackgroundTextBlock selector, bool online, ClientState state)
        {
            GARSARALocalClient client = selector.AssociatedClient;
            // Does nothing when the online flag is unchanged, so the refresh timer's repeated
            // lists raise no repeated popups, and in that case state is not stored either.
            if (client.IsOnline == online)
                return;
            client.IsOnline = online;
            client.OnlineState = state;
            selector.Opacity = online ? 1 : 0.5;
            // A popup appears only while the window is hidden, for instance in the tray, and only
            // if the matching setting is on.
            if (!IsVisible && (online ? Registry.Settings.ShowOnlinePopup : Registry.Settings.ShowOfflinePopup))
            {
                new PopupWindow().ShowWindow(10, online ? "Contact Online" : "Contact Offline",
                                             client.DisplayName + (online ? " is online." : " has gone offline."), client);
            }
        }

        private void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection changes of the views' combo boxes bubble up to here as well.
            if (e.OriginalSource != _chatTabs)
                return;
            // Each tab's Tag holds its selector, set through AssociatedTab.
            foreach (TabItem tab in e.RemovedItems)
                ((BackgroundTextBlock)tab.Tag).IsSelected = false;
            foreach (TabItem tab in e.AddedItems)
            {
                ((BackgroundTextBlock)tab.Tag).IsSelected = true;
                var chat = tab.Content as InternalChatControl;
                // The profile and settings tabs hold no chat control and are skipped.
                if (chat == null)
                    continue;
                // The same key SetClickableNotification builds, so opening a contact's tab removes
                // that contact's banner.
                ClearDropDownMessage("_notification_" + chat.AssociatedClient.Username);
                // A contact's image is asked for the first time their tab is opened; the user's
                // own image was asked for at logon. The flag is set right after the request, so it
                // is not sent again even if no reply comes.
                if (!chat.IsMainWindow && !chat.AssociatedClient.FirstImageCheckCompleted)
                {
                    RequestProfileImage(chat.AssociatedClient.Username);
                    chat.AssociatedClient.FirstImageCheckCompleted = true;
                }
            }
        }

        private static void RequestProfileImage(string username)
        {
            // ReceiverLogon names whose image is wanted.
            Registry.Engine.SendMessageToServer(new GARSARAMessage
                {
                    MessageType = MessageTypes.USER_REQUEST_PROFILE_IMAGE,
                    ReceiverLogon = username
                });
        }

        #endregion

        #region Drop down messages

        // These are called from pool threads as well, so each one goes through the dispatcher.

        public void SetDropDownMessage(string text, Color foreColour, Color backColour, string key)
        {
            // BeginInvoke returns at once. Operations of the same priority run in the order they
            // were queued, so a clear issued right after a set still finds the banner.
            Dispatcher.BeginInvoke(new Action(() => ShowDropDown(text, foreColour, backColour, key)));
        }

        public void SetDropDownMessage(string text, string key)
        {
            // White text on slate blue.
            SetDropDownMessage(text, Colors.White, Colors.SlateBlue, key);
        }

        public void SetDropDownMessage(string text, Color foreColour, Color backColour, int milliseconds)
        {
            // The banner has no key, so it is not in _dropDowns and cannot be cleared early; with
            // 3000 milliseconds it goes after three seconds. The timer stops on its first tick, so
            // it removes the banner once.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                Border banner = ShowDropDown(text, foreColour, backColour, null);
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
                timer.Tick += delegate
                {
                    timer.Stop();
                    RemoveDropDown(banner);
                };
                timer.Start();
            }));
        }

        public void SetClickableNotification(string text, Color foreColour, Color backColour, string username, BackgroundTextBlock selector)
        {
            // Keyed per user, so a second notification for the same contact rewrites the banner
            // already shown instead of adding another.
            string key = "_notification_" + username;
            Dispatcher.BeginInvoke(new Action(delegate
            {
                Border banner = ShowDropDown(text, foreColour, backColour, key);
                banner.Cursor = Cursors.Hand;
                banner.MouseLeftButtonUp += delegate
                {
                    // Selecting the selector selects its tab, whose selection handler clears the
                    // same key as well; the second clear finds nothing and does nothing.
                    selector.IsSelected = true;
                    ClearDropDownMessage(key);
                };
            }));
        }

        public void ClearDropDownMessage(string key)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
                Border banner;
                // An unknown key does nothing. The key is dropped before the slide-out, so a later
                // banner with the same key is made anew rather than reusing the one leaving.
                if (_dropDowns.TryGetValue(key, out banner))
                {
                    _dropDowns.Remove(key);
                    RemoveDropDown(banner);
                }
            }));
        }

        /// <summary>
        /// Shows a new banner, or changes the one already shown under the same key.
        /// </summary>
        private Border ShowDropDown(string text, Color foreColour, Color backColour, string key)
        {
            Border banner;
            // A null key always gives a new, untracked banner; a tracked key reuses its banner,
            // which gets the new text and colours without sliding in again.
            if (key == null || !_dropDowns.TryGetValue(key, out banner))
            {
                banner = new Border { Padding = new Thickness(6, 3, 6, 3), Child = new TextBlock { TextWrapping = TextWrapping.Wrap } };
                _dropDownPanel.Children.Add(banner);
                HelperFunctions.SlideIn(banner, 0, -20, TimeSpan.FromSeconds(0.2));
                if (key != null)
                    _dropDowns.Add(key, banner);
            }
            banner.Background = new SolidColorBrush(backColour);
            var label = (TextBlock)banner.Child;
            label.Foreground = new SolidColorBrush(foreColour);
            label.Text = text;
            return banner;
        }

        private void RemoveDropDown(Border banner)
        {
            HelperFunctions.SlideOutHorizontalAndRemove(banner, _dropDownPanel.Children, ActualWidth, TimeSpan.FromSeconds(0.3));
        }

        #endregion

        #region Window and tray

        private void ApplySettings()
        {
            // Font settings set on the window are inherited by the controls inside it that don't
            // set their own.
            Topmost = Registry.Settings.AlwaysOnTop;
            FontFamily = new FontFamily(Registry.Settings.SystemFontFamily);
            FontSize = Registry.Settings.SystemFontSize;
            Foreground = new SolidColorBrush(Registry.Settings.SystemFontColour);
            FontWeight = Registry.Settings.IsSystemFontBold ? FontWeights.Bold : FontWeights.Normal;
            FontStyle = Registry.Settings.IsSystemFontItalics ? FontStyles.Italic : FontStyles.Normal;
            // Keeps the tray menu's checks in line with settings changed elsewhere.
            Registry.PopupTrayMenuNewUser.Checked = Registry.Settings.ShowOnlinePopup;
            Registry.PopupTrayMenuLeavingUser.Checked = Registry.Settings.ShowOfflinePopup;
            Registry.PopupTrayMenuNewMessage.Checked = Registry.Settings.ShowNewMessagePopup;
        }

        private void OnTrayMenuClick(object sender, EventArgs e)
        {
            var item = (System.Windows.Forms.MenuItem)sender;
            // A WinForms MenuItem does not toggle its own check, so the click does it.
            item.Checked = !item.Checked;
            // All three checks are copied, not only the clicked one, so the settings match the
            // menu as a whole.
            Registry.Settings.ShowOnlinePopup = Registry.PopupTrayMenuNewUser.Checked;
            Registry.Settings.ShowOfflinePopup = Registry.PopupTrayMenuLeavingUser.Checked;
            Registry.Settings.ShowNewMessagePopup = Registry.PopupTrayMenuNewMessage.Checked;
            HelperFunctions.SaveSettings();
            // This comes back to this window through NotifyLocalMessage, which runs ApplySettings
            // and sets the same checks again.
            Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.SYSTEM_OPTIONS_CHANGED });
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Before logon closing ends the program, as nothing else could; after it, closing
            // hides the window to the tray and only ShutdownApplication ends the program.
            if (_shuttingDown)
                return;
            if (Registry.MyInfo == null)
            {
                // The window is closing already, so it is not cancelled and not closed again:
                // Application.Shutdown only queues the shutdown.
                ShutdownApplication();
                return;
            }
            // The tray icon stays visible, and its double-click or ShowMainWindow brings the
            // window back.
            e.Cancel = true;
            Hide();
        }

        public void ShowMainWindow()
        {
            Show();
            // Show alone leaves a minimized window minimized.
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
            Activate();
        }

        public void ShutdownApplication()
        {
            // Set first, because Application.Shutdown closes this window and OnClosing must then
            // let the close go through.
            _shuttingDown = true;
            Registry.Settings.LastWindowX = Left;
            Registry.Settings.LastWindowY = Top;
            Registry.Settings.LastWindowWidth = Width;
            Registry.Settings.LastWindowHeight = Height;
            HelperFunctions.SaveSettings();
            // Hiding and disposing the icon takes it out of the tray when the program ends.
            _trayIcon.Visible = false;
            _trayIcon.Dispose();
            Application.Current.Shutdown();
        }

        #endregion
    }
}
