/*
 * Holds process-wide state as static members: the signed-in user's details, the settings, the main
 * window, the engine and the tray menu items, plus the list of message listeners. Server and local
 * messages reach listeners through the two NotifyListeners overloads. Each overload first drops
 * null entries, then calls every registered listener on the caller's thread, in the order they
 * were registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TellaRix.GARSARASvc;
using TellaRix.Core;
using TellaRix.Windows;

namespace TellaRix.HelperClasses
{
    public static class Registry
    {
        private static Mutex _listMutex = new Mutex();
        private static List<IMessageListener> _messageListeners = new List<IMessageListener>();
        public static System.Windows.Forms.MenuItem PopupTrayMenu, 
                                                    PopupTrayMenuNewUser, 
                                                    PopupTrayMenuLeavingUser, 
                                                    PopupTrayMenuNewMessage;
        public static string WorkingDir; 
        public static string SettingsFile;
        public static string CurrentVersion;
        public static MainClientWindow MainWindow { get; set; }
        public static ClientEngine Engine { get; set; }
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static GARSARALocalClient MyInfo { get; set; }
        public static string MacAddress { get; set; }
        public static GARSARASettings Settings { get; set; }
        public static ClientState MyState { get; set; }

        public static void RegisterListener(IMessageListener listener)
        {
            // Registering the same listener twice has no effect, so each listener gets a message
            // only once per broadcast.
            if (!_messageListeners.Contains(listener))
            {
                _messageListeners.Add(listener);
            }
        }

        public static void UnregisterListener(IMessageListener listener)
        {
            // Unregistering a listener that is not in the list does nothing.
            if (_messageListeners.Contains(listener))
            {
                _messageListeners.Remove(listener);
            }
        }

        public static void NotifyListeners(GARSARAMessage message)
        {
            RemoveDeadListeners();
            // The loop runs over a copy, so a listener that registers or unregisters during a call
            // neither throws nor makes the next listener miss the message.
            foreach (IMessageListener listener in _messageListeners.ToArray())
            {
                listener.NotifyServerMessage(message);
            }
        }

        public static void NotifyListeners(LocalMessage message)
        {
            RemoveDeadListeners();
            foreach (IMessageListener listener in _messageListeners.ToArray())
            {
                listener.NotifyLocalMessage(message);
            }
        }

        private static void RemoveDeadListeners()
        {
            // The loop walks from the end so that RemoveAt never shifts an entry not yet checked.
            // With three entries it checks indexes 2, 1 and 0.
            for (int i = _messageListeners.Count; i > 0; i--)
            {
                if (_messageListeners[i-1] == null)
                {
                    _messageListeners.RemoveAt(i - 1);
                }
            }
        }
    }

    /// <summary>
    /// A client-side event for listeners. MessageData depends on MessageType; for
    /// CONNECTION_FAULTED it is the GARSARAMessage that failed.
    /// </summary>
    public class LocalMessage
    {
        public LocalMessageTypes MessageType { get; set; }
        public object MessageData { get; set; }
    }
}
