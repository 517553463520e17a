/*
 * Base types for stage config data: a plain data class and an asset exposing a camera and Compile.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public abstract class EncounterStageConfigData
    {
        // Data foundation only
    }

    public abstract class EncounterStageConfigDataSO : ScriptableObject
    {
        public CameraSettingsSO stageCamera;

        public abstract void Compile();
    }
    
}
