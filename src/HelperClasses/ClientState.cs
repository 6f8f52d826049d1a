/*
 * Online state that SetClientOnline stores on a contact's client.
 */
namespace TellaRix.HelperClasses
{
    public enum ClientState
    {
        ONLINE,
        OFFLINE
    }
}
