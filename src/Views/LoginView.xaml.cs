/*
 * Code-behind for the login screen, which holds tabs for logging in, creating an account and
 * recovering one. Logging in or submitting a new account sends a request through Registry.Engine
 * and disables the view until NotifyServerMessage or a faulted connection enables it again. Server
 * replies arrive through the IMessageListener methods, which update the shared drop-down message
 * and the Registry's username, password and state. OnLogin saves or clears the remembered
 * credentials before each request, and a successful account creation fills in the login fields and
 * calls OnLogin itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TellaRix.HelperClasses;
using TellaRix.Controls;
using TellaRix.Windows;
using TellaRix.GARSARASvc;

namespace TellaRix.Views
{
    public partial class LoginView : UserControl, IMessageListener
    {
        public LoginView()
        {
            InitializeComponent();
            // Registers this view with the Registry as an IMessageListener, so server and local
            // messages can reach the two Notify methods below.
            Registry.RegisterListener(this);

            //associate selector to tab
            _loginSelector.AssociatedTab = _loginTab;
            _createAccSelector.AssociatedTab = _createAccTab;
            _recoverAccSelector.AssociatedTab = _recoverAccTab;

            //setup remember name
            _rememberLoginChk.IsChecked = Registry.Settings.RememberCreds;
            // Saved credentials are loaded only when the user chose to remember them; OnLogin
            // clears them to empty strings otherwise.
            if (Registry.Settings.RememberCreds)
            {
                //load username
                _usernameTB.Text = Registry.Settings.LastUsername;
                _passwordTB.Password = Registry.Settings.LastPassword;
            }
        }

        private void _mainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Each tab's Tag holds its selector, and the selector's highlight follows the
                // tab's selection. A Tag that isn't a BackgroundTextBlock makes the cast null and
                // the assignment throw, and the empty catch then skips the rest of that change.
                foreach (TabItem item in e.AddedItems)
                {
                    (item.Tag as BackgroundTextBlock).IsSelected = true;
                }
                foreach (TabItem item in e.RemovedItems)
                {
                    (item.Tag as BackgroundTextBlock).IsSelected = false;
                }
            }
            catch { }
        }

        #region IMessageListener Members

        /// <summary>
        /// respond to incoming reply!
        /// </summary>
        /// <param name="message"></param>
        public void NotifyServerMessage(GARSARAMessage message)
        {
            // Dispatcher.Invoke runs the body on this control's UI thread, which WPF requires
            // before controls can be touched, and the caller waits until it finishes.
            this.Dispatcher.Invoke(new Action(()=>{
                // Any reply re-enables the view that OnLogin or OnCreateAccountSubmit disabled,
                // even a message type not handled below.
                this.IsEnabled = true;
                switch (message.MessageType)
                {
                    case MessageTypes.USER_LOGON_DENIED:
                        Registry.MainWindow.SetDropDownMessage("Incorrect Username/Password", Colors.White, Colors.OrangeRed, "_loginview_");
                        break;
                    // On success the view stores the credentials and sets the state to ONLINE, but
                    // it doesn't navigate anywhere itself.
                    case MessageTypes.USER_LOGON_SUCCESS:
                        Registry.MainWindow.ClearDropDownMessage("_loginview_");
                        Registry.Username = _usernameTB.Text;
                        Registry.Password = _passwordTB.Password;
                        Registry.MyState = ClientState.ONLINE;
                        break;
                    case MessageTypes.USER_CREATION_SUCCESS:
                        Registry.MainWindow.SetDropDownMessage("User creation successful, logging in...", Colors.White, Colors.LimeGreen, "_loginview_");
                        // Fill the login fields with the new account's credentials, its name
                        // normalized as the account stores it, and log in through the normal path.
                        // That path also applies the "Remember me" choice and disables the view again.
                        _usernameTB.Text = _createUsernameTB.Text.Trim().ToLower();
                        _passwordTB.Password = _createPasswordTB.Password;
                        OnLogin(this, null);
                        break;
                    case MessageTypes.USER_CREATION_DENIED:
                        // The denial text comes from the server, carried in the message's Message
                        // field as a string.
                        Registry.MainWindow.SetDropDownMessage(message.Message as string, Colors.White, Colors.OrangeRed, "_loginview_");
                        break;
                }
            }));
        }

        public void NotifyLocalMessage(LocalMessage message)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Only a faulted connection is handled, re-enabling the view so the user can try
                // again; other local messages are ignored.
                if (message.MessageType == LocalMessageTypes.CONNECTION_FAULTED)
                {
                    this.IsEnabled = true;
                }
            }));
        }
        #endregion

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            HelperFunctions.SlideIn(this, this.ActualWidth * -1, 0, TimeSpan.FromSeconds(0.2));
        }

        private void OnLogin(object sender, MouseButtonEventArgs e)
        {
            // Also called with null event args from the Enter key and after a successful account
            // creation, so it must not use e.
            Registry.Username = _usernameTB.Text;
            // IsChecked is a nullable bool, so an indeterminate check box counts as unchecked and
            // clears the stored credentials.
            if (_rememberLoginChk.IsChecked == true)
            {
                Registry.Settings.LastPassword = _passwordTB.Password;
                Registry.Settings.LastUsername = _usernameTB.Text;
                Registry.Settings.RememberCreds = true;
            }
            else
            {
                Registry.Settings.LastPassword = "";
                Registry.Settings.LastUsername = "";
                Registry.Settings.RememberCreds = false;
            }
            HelperFunctions.SaveSettings();
            Registry.MainWindow.SetDropDownMessage("Logging in...", Colors.White, Colors.LimeGreen, "_loginview_");
            // The password travels in the Message field of the logon request, beside the username
            // as SenderLogon.
            GARSARAMessage request = new GARSARAMessage()
            {
                SenderLogon = _usernameTB.Text,
                Message = _passwordTB.Password,
                MessageType = MessageTypes.USER_REQUEST_LOGON,
                SenderTimeStamp = DateTime.Now
            };
            Registry.Engine.SendMessageToServer(request);
            // Stays disabled until NotifyServerMessage or a CONNECTION_FAULTED local message
            // enables it again.
            this.IsEnabled = false;
        }

        private void OnPasswordKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                OnLogin(this, null);
        }

        private void OnCreateAccount(object sender, MouseButtonEventArgs e)
        {
            //hide old tab
            HelperFunctions.SlideOut(_mainTabControl, this.ActualHeight, 0, TimeSpan.FromSeconds(0.2));
            //switch selector
            _createAccSelector.IsSelected = true;
            Registry.MainWindow.ClearDropDownMessage("_loginview_");
            HelperFunctions.SlideIn(_mainTabControl, this.ActualWidth * -1, 0, TimeSpan.FromSeconds(0.2));
        }

        private void OnRecoverAccount(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnCancelCreateAccount(object sender, MouseButtonEventArgs e)
        {
            HelperFunctions.SlideOut(_mainTabControl, this.ActualHeight, 0, TimeSpan.FromSeconds(0.2));
            _loginSelector.IsSelected = true;
            Registry.MainWindow.ClearDropDownMessage("_loginview_");
            HelperFunctions.SlideIn(_mainTabControl, this.ActualWidth * -1, 0, TimeSpan.FromSeconds(0.2));
        }

        private void OnCreateAccountSubmit(object sender, MouseButtonEventArgs e)
        {
            //validate all fields, send request
            if (_createUsernameTB.Text.Trim() == "")
            {
                Registry.MainWindow.SetDropDownMessage("Enter a valid username", Colors.White, Colors.OrangeRed, "_loginview_");
                return;
            }
            if (_createPasswordTB.Password.Trim() == "")
            {
                Registry.MainWindow.SetDropDownMessage("Enter a valid password", Colors.White, Colors.OrangeRed, "_loginview_");
                return;
            }
            if(_createPasswordTB.Password != _createConfirmPasswordTB.Password)
            {
                Registry.MainWindow.SetDropDownMessage("Passwords do not match", Colors.White, Colors.OrangeRed, "_loginview_");
                return;
            }
            if (_createSecureQTB.Text.Trim() == "")
            {
                Registry.MainWindow.SetDropDownMessage("Enter a valid security question", Colors.White, Colors.OrangeRed, "_loginview_");
                return;
            }
            if (_createSecureATB.Password.Trim() == "")
            {
                Registry.MainWindow.SetDropDownMessage("Enter a valid security answer", Colors.White, Colors.OrangeRed, "_loginview_");
                return;
            }
            if (_createSecureATB.Password != _createConfirmSecureATB.Password)
            {
                Registry.MainWindow.SetDropDownMessage("Security answers do not match", Colors.White, Colors.OrangeRed, "_loginview_");
                return;
            }

            Registry.MainWindow.SetDropDownMessage("Creating account...", Colors.White, Colors.BlueViolet, "_loginview_");
            this.IsEnabled = false;
            GARSARAMember user = new GARSARAMember();
            // The account name is trimmed and lowercased, so "  Alice " becomes "alice", while
            // DisplayName keeps the raw text the user typed.
            user.Username = _createUsernameTB.Text.Trim().ToLower();
            user.Password = _createPasswordTB.Password;
            user.JoinDate = DateTime.Now;
            user.DisplayName = _createUsernameTB.Text;
            user.DisplayStatus = "New user";
            user.Email = _createEmailTB.Text;
            user.SecureQ = _createSecureQTB.Text.Trim();
            user.SecureA = _createSecureATB.Password;
            user.FontSize = 10;
            user.FontFace = "Verdana";

            GARSARAMessage request = new GARSARAMessage();
            request.SenderLogon = _createUsernameTB.Text.Trim().ToLower();
            request.MessageType = MessageTypes.USER_REQUEST_CREATION;
            request.Message = user;
            request.SenderTimeStamp = DateTime.Now;
            // The Registry holds the new credentials before the reply arrives, and
            // USER_CREATION_SUCCESS sets them again through the login fields.
            Registry.Username = user.Username;
            Registry.Password = user.Password;

            Registry.Engine.SendMessageToServer(request);
        }

        private void OnCreateKeyUp(object sender, KeyEventArgs e)
        {
            // Enter in any create-account field submits the whole form, passing null event args
            // the same way the login path does.
            if (e.Key == Key.Enter)
                OnCreateAccountSubmit(sender, null);
        }
    }
}
