using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Something that posts a Wwise event: the event, the object it plays on, its playing ID, and
    /// the callback Wwise reports to.
    /// </summary>
    public interface WwiseProxy
    {
        string eventName { get; }
        GameObject gameObject { get; }
        /// <summary>Playing ID of the posted event; 0 when not posted.</summary>
        uint eventID { get; }
        void AkEventCallback(object cookie, AkCallbackType type, object info);
    }
}
