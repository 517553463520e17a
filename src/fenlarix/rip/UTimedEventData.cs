/*
 * Serializable description of one timed event, with its fire time and typed argument slots, plus
 * an asset that holds a list of them.
 */
using UnityEngine;
using System;

namespace fenlarix.rip
{
    [Serializable]
    public class TimedEventData
    {
        /// <summary>
        /// Seconds, compared against TimedEventProcessor's accumulated timer.
        /// </summary>
        public double fireTime;
        public string functionName = string.Empty;
        public float floatVal;
        public int intVal;
        public string stringVal = string.Empty;
        public object objectVal;
    }

    [CreateAssetMenu(fileName = "TimedEventData", menuName = "Scriptable Objects/Event/Timed Event Data", order = 1)]
    public class TimedEventDataSO : ScriptableObject
    {
        [SerializeField]
        TimedEventData[] timedEventList;

        public TimedEventData[] TimedEventList { get { return timedEventList; } }
    }
}
