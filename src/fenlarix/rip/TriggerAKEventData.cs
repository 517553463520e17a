/*
 * Serializable data pairing an audio event handler with an RTPC name and integer value.
 */
using System;

namespace fenlarix.rip
{
    [Serializable]
    public class TriggerAKEventData
    {
        public AkUnityEventHandler newEvent;
        public string RTPCName;
        public int RTPCValue;
    }
}
