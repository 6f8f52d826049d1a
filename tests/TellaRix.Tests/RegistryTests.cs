using TellaRix.GARSARASvc;
using TellaRix.HelperClasses;
using Xunit;

namespace TellaRix.Tests
{
    public class RegistryTests
    {
        private class CountingListener : IMessageListener
        {
            public int ServerMessages, LocalMessages;

            public void NotifyServerMessage(GARSARAMessage message)
            {
                ServerMessages++;
            }

            public void NotifyLocalMessage(LocalMessage message)
            {
                LocalMessages++;
            }
        }

        [Fact]
        public void HandsEachMessageToARegisteredListenerOnceUntilItUnregisters()
        {
            var listener = new CountingListener();
            Registry.RegisterListener(listener);
            Registry.RegisterListener(listener);

            Registry.NotifyListeners(new GARSARAMessage { MessageType = MessageTypes.GLOBAL_MESSAGE });
            Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.MY_INFO_CHANGED });
            Registry.UnregisterListener(listener);
            Registry.NotifyListeners(new GARSARAMessage { MessageType = MessageTypes.GLOBAL_MESSAGE });
            Registry.NotifyListeners(new LocalMessage { MessageType = LocalMessageTypes.MY_INFO_CHANGED });

            Assert.Equal(1, listener.ServerMessages);
            Assert.Equal(1, listener.LocalMessages);
        }
    }
}
