/*
 * Kinds of client-side event a LocalMessage carries to the listeners.
 */
namespace TellaRix.HelperClasses
{
    public enum LocalMessageTypes
    {
        CONNECTION_RESTORED,
        CONNECTION_FAULTED,
        MY_INFO_CHANGED,
        MY_IMAGE_CHANGED,
        SYSTEM_OPTIONS_CHANGED
    }
}
