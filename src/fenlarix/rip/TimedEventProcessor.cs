/*
 * Fires each entry of a TimedEventDataSO once, to every registered callback, when a timer advanced
 * by frame time passes that entry's fireTime. SetData chooses the asset, and Init copies its
 * entries into a cache with fired flags and rewinds the timer. StartProcess and PauseProcess gate
 * the per-frame advance in Update. Init must come before StartProcess, since the cache exists only
 * after BuildCache.
 */
using fenlarix.rip;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Assertions;

namespace fenlarix.rip
{
    public class TimedEventProcessor : MonoBehaviour
    {
        class TimedEvent
        {
            public bool fired;
            public TimedEventData data;
        }

        TimedEventDataSO animEventData;
        List<TimedEvent> cache;
        bool processing;

        double timer;

        private event TimedEventCallback OnEventFired;

        void Start()
        {
        }

        void Update()
        {
            if (processing)
            {
                ProcessAnimEvents();
            }
        }

        public void Init()
        {
            BuildCache();

            processing = false;

            Reset();
        }

        void BuildCache()
        {
            cache = new List<TimedEvent>();

            // With no asset the cache stays empty, so processing fires nothing.
            if (animEventData == null)
                return;

            foreach (TimedEventData data in animEventData?.TimedEventList)
            {
                TimedEvent nData = new TimedEvent();

                nData.data = data;
                cache.Add(nData);
            }
        }

        public void SetData(TimedEventDataSO dataSO)
        {
            animEventData = dataSO;
        }

        public void Register(TimedEventCallback callback)
        {
            // Removing first keeps a callback from being registered twice.
            OnEventFired -= callback;
            OnEventFired += callback;
        }

        public void Unregister(TimedEventCallback callback)
        {
            OnEventFired -= callback;
        }

        public void StartProcess()
        {
            processing = true;
        }

        public void PauseProcess()
        {
            processing = false;
        }

        public void ProcessAnimEvents()
        {
            timer += Time.deltaTime;

            // Events fire in list order, not by fireTime, and several can fire in one frame: with
            // deltaTime 0.3, an event at 0.5 fires on the second frame, when the timer reaches
            // 0.6.
            foreach (TimedEvent timedEvent in cache)
            {
                if (!timedEvent.fired && timedEvent.data.fireTime <= timer)
                {
                    EmitEvent(timedEvent.data);
                    timedEvent.fired = true;
                }
            }
        }

        void EmitEvent(TimedEventData data)
        {
            if (OnEventFired != null)
                OnEventFired(data);
        }

        /// <summary>
        /// Rewinds without changing processing, so a running processor replays its events from
        /// zero.
        /// </summary>
        public void Reset()
        {
            if (cache != null)
            {
                foreach (TimedEvent time in cache)
                {
                    time.fired = false;
                }
            }

            timer = 0;
        }
    }
}
