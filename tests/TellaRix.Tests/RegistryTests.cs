/*
 * Checks Registry's static listener list through CountingListener, sending both GARSARAMessage and
 * LocalMessage values through NotifyListeners. Registrations live in static state and outlast a
 * test, so each test unregisters every listener it adds; the leaving listener does this itself
 * when notified.
 */
using TellaRix.GARSARASvc;
using TellaRix.HelperClasses;
using Xunit;

namespace TellaRix.Tests
{
    public class RegistryTests
    {
        /// <summary>
        /// Counts calls for each message kind; with UnregistersWhenNotified set, it removes itself
        /// from inside the notification call.
        /// </summary>
        private class CountingListener : IMessageListener
        {
            public int ServerMessages, LocalMessages;
            public bool UnregistersWhenNotified;

            public void NotifyServerMessage(GARSARAMessage message)
            {
                ServerMessages++;
                if (UnregistersWhenNotified)
                    Registry.UnregisterListener(this);
            }

            public void NotifyLocalMessage(LocalMessage message)
            {
                LocalMessages++;
                if (UnregistersWhenNotified)
                    Registry.UnregisterListener(this);
            }
        }

        [Fact]
        public void HandsEachMessageToARegisteredListenerOnceUntilItUnregisters()
        {
            var listener = new CountingListener();
            Registry.RegisterListener(listener);
            // Registering the same listener twice must not double delivery: the counts are
            // expected to reach 1, not 2.
            Registry.RegisterListener(listener);

            Registry.NotifyListeners(new GARSARAMessage { MessageType = MessageTypes.GLOBAL_MESSAGE });
            Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.MY_INFO_CHANGED });
            // One unregister must remove the listener fully, so the two notifications after it
            // leave both counts at 1.
            Registry.UnregisterListener(listener);
            Registry.NotifyListeners(new GARSARAMessage { MessageType = MessageTypes.GLOBAL_MESSAGE });
            Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.MY_INFO_CHANGED });

            Assert.Equal(1, listener.ServerMessages);
            Assert.Equal(1, listener.LocalMessages);
        }

        [Fact]
        public void AListenerThatUnregistersWhileNotifiedDoesNotMakeTheNextOneMissTheMessage()
        {
            var leaving = new CountingListener { UnregistersWhenNotified = true };
            var next = new CountingListener();
            // leaving goes first, so it drops out of the list while the list is being walked, and
            // next, which comes after it, must still be called.
            Registry.RegisterListener(leaving);
            Registry.RegisterListener(next);
            Registry.NotifyListeners(new GARSARAMessage { MessageType = MessageTypes.GLOBAL_MESSAGE });
            Registry.UnregisterListener(next);

            // leaving removed itself in the first round, so it is registered again to repeat the
            // case for local messages.
            Registry.RegisterListener(leaving);
            Registry.RegisterListener(next);
            Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.MY_INFO_CHANGED });
            Registry.UnregisterListener(next);

            Assert.Equal(1, next.ServerMessages);
            Assert.Equal(1, next.LocalMessages);
        }
    }
}
