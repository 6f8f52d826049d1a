/*
 * Sends messages to the remote SOAP service and passes the replies to the listeners kept in
 * Registry, doing all network work on thread-pool threads. Each outgoing message is stamped with
 * the local user's logon, MAC address, time and version. A faulted client is swapped for a new
 * one, and the reply is broadcast through HandleClientMessage. A flag records whether the last
 * call failed, so the connection-issues notice in the main window appears once per outage and is
 * cleared on the next success.
 */
using System;
using TellaRix.GARSARASvc;
using TellaRix.HelperClasses;
using System.Windows;
using System.Threading;
using System.ServiceModel;
using System.Windows.Media;

namespace TellaRix.Core
{
    public class ClientEngine
    {
        private InstanceContext _instanceContext;
        private ServiceSoapClient _garsaraSvc;
        private bool _connectionFaulted;
        private readonly object _clientLock = new object();
        public ServiceSoapClient GARSARASvcClient
        {
            get { return _garsaraSvc; }
        }

        public ClientEngine()
        {
            // The engine registers itself globally here, so code that reaches it through
            // Registry.Engine needs this constructor to have run first.
            Registry.Engine = this;
            _instanceContext = new InstanceContext(this);
            _garsaraSvc = new ServiceSoapClient();
        }

        public void HandleClientMessage(GARSARASvc.GARSARAMessage message)
        {
            // Listeners run on a pool thread, not on the caller's thread, and a null message is
            // dropped without notifying anyone.
            ThreadPool.QueueUserWorkItem((o =>
            {                   
                    if (message != null)
                    {
                        Registry.NotifyListeners(message);
                    }
            }));
        }

        public void Ping()
        {
        }

        internal void SendMessageToServer(GARSARASvc.GARSARAMessage message)
        {
            ThreadPool.QueueUserWorkItem((o =>
            {
                try
                {
                    message.SenderLogon = Registry.Username;
                    message.SenderMacAddress = Registry.MacAddress;
                    message.SenderTimeStamp = DateTime.Now;
                    message.SenderVersion = Registry.CurrentVersion;
                    // A faulted WCF channel cannot be reused, so it is released and a new client
                    // replaces it before the call, by one thread at a time.
                    lock (_clientLock)
                    {
                        if (_garsaraSvc.State == CommunicationState.Faulted)
                        {
                            _garsaraSvc.Abort();
                            _garsaraSvc = new ServiceSoapClient();
                        }
                    }
                    // Any exception from stamping or from this call, including a broken
                    // connection, lands in the catch below.
                    GARSARAMessage serverResponse = _garsaraSvc.HandleServerMessage(message);
                    if (_connectionFaulted)
                    {
                        //never fire this unless the connection has faulted
                        Registry.MainWindow.ClearDropDownMessage("_connectionnotification_");
                    }
                    // CONNECTION_RESTORED is broadcast after every successful call, not only after
                    // a fault.
                    Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.CONNECTION_RESTORED });
                    _connectionFaulted = false;
                    HandleClientMessage(serverResponse);
                }
                catch (Exception ex)
                {
                    // Only the first failure of an outage shows the notice. Later failures just
                    // broadcast the fault again, with the failed message attached.
                    if (!_connectionFaulted)
                    {
                        Registry.MainWindow.SetDropDownMessage("Connection issues...", 
                                                               Colors.White,
                                                               Colors.OrangeRed,
                                                               "_connectionnotification_");
                    }
                    _connectionFaulted = true;
                    Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.CONNECTION_FAULTED, MessageData = message });
                    //Always retry the following message types:
                    if (message.MessageType == MessageTypes.USER_REQUEST_PROFILE_IMAGE || 
                        message.MessageType == MessageTypes.USER_REQUEST_PROFILE)
                    {
                        // Profile and profile-image requests are sent again after two seconds. The
                        // resend queues a new work item, so this thread goes on to log the error
                        // once the wait ends.
                        Thread.Sleep(2000);
                        SendMessageToServer(message);
                    }
                    HelperFunctions.LogException(ex);
                }
            }));            
        }
    }
}
