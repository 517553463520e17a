/*
 * Immutable record linking a participant and a health value to the fight state to switch to; the
 * constructor sets all three fields and the properties only read them.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public struct HealthBasedStageChangeMarker
    {
        private eParticipants participant;
        private int healthValue;
        private eFightState newFightState;

        public HealthBasedStageChangeMarker(eParticipants p, int h, eFightState fs)
        {
            participant = p;
            healthValue = h;
            newFightState = fs;
        }

        public eParticipants Participant { get => participant; }
        public int Health { get => healthValue; }
        public eFightState FightState { get => newFightState; }
    }
}
