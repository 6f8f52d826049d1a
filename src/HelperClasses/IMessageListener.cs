using TellaRix.GARSARASvc;

namespace TellaRix.HelperClasses
{
    /// <summary>
    /// Receives every server reply and client-side event that Registry.NotifyListeners hands out.
    /// Both calls can arrive on pool threads.
    /// </summary>
    public interface IMessageListener
    {
        void NotifyServerMessage(GARSARAMessage message);
        void NotifyLocalMessage(LocalMessage message);
    }
}
