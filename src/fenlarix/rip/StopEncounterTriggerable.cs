/*
 * When triggered, ends each encounter whose director uses the configured data asset, passing
 * fireOnEncounterEndInteraction to each TerminateEncounter call.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public class StopEncounterTriggerable : MonoBehaviour, ITriggerable
    {
        [SerializeField] private EncounterDirectorDataSO EncounterDirectorSO;
        [SerializeField] private bool fireOnEncounterEndInteraction = false;

        bool TerminateDirectors()
        {
            if (EncounterDirectorSO == null)
            {
                Debug.LogErrorFormat("No Encounter Director SO given for StopEncounterTriggerable '{0}'. Aborting...", this.name);
                return false;
            }

            // FindObjectsOfType searches active loaded objects only. The method fails only when no
            // data asset is set, and reports success even when no director matches.
            EncounterDirector[] directors = FindObjectsOfType<EncounterDirector>();
            for (int i = 0; i < directors.Length; ++i)
            {
                if (directors[i].DataSO == this.EncounterDirectorSO)
                {
                    directors[i].TerminateEncounter(fireOnEncounterEndInteraction);
                }
            }
            return true;
        }

        bool ITriggerable.OnTrigger()
        {
            return this.TerminateDirectors();
        }
    }
}
