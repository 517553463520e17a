/*
 * Describes one interaction: its prerequisite, termination requisite, aggregate and inhibitor
 * assets, how many prerequisites and aggregates are required, a GUID identity, and a save record
 * of how often it completed. The runtime Interaction wrapper links itself through the
 * non-serialized Interaction property. Load replaces the save record with data found for the GUID
 * or a new one, and Save writes it back under the same GUID. IsComplete means the saved count is
 * above zero.
 */
using System;
using System.Collections.Generic;
using fenlarix.rip.savedata;
using UnityEngine;

namespace fenlarix.rip
{
    [CreateAssetMenu(fileName = "Interaction", menuName = "Scriptable Objects/Gameplay/Interaction", order = 1)]
    public sealed class InteractionSO : ScriptableObject, IEntityID, IData<InteractionSO>
    {
        public int NumPrerequisitesRequired
        {
            get { return numPrerequisitesRequired; }
        }

        public int NumAggregatesRequired
        {
            get { return numAggregatesRequired; }
        }

        public InteractionSO[] PreRequisites
        {
            get { return _preRequisites; }
        }

        /// <summary>
        /// Keeps each required count within the array. With 3 prerequisites, a count of 5 becomes
        /// 3, 2 stays 2, and 0 becomes -1, meaning all. For aggregates, only negative counts become
        /// -1, so 0 is kept and means none are needed.
        /// </summary>
        public void VerifyNumRequisites()
        {
            if (_preRequisites != null && numPrerequisitesRequired >= _preRequisites.Length)
            {
                numPrerequisitesRequired = _preRequisites.Length;
            }
            else if (numPrerequisitesRequired <= 0)
            {
                numPrerequisitesRequired = -1;
            }

            if (_aggregates != null && numAggregatesRequired >= _aggregates.Length)
            {
                numAggregatesRequired = _aggregates.Length;
            }
            else if (numAggregatesRequired < 0)
            {
                numAggregatesRequired = -1;
            }
        }

        public InteractionSO[] TerminationRequisites
        {
            get { return _terminationRequisites; }
        }

        // Getters
        public InteractionSO[] Aggregates
        {
            get { return _aggregates; }
        }

        public InteractionSO[] Inhibitors
        {
            get { return _inhibitors; }
        }

        public Interaction Interaction
        {
            get { return _interaction; }
            set { _interaction = value; }
        }

        /// <summary>
        /// Reads the save record, which OnEnable or Load must have created.
        /// </summary>
        public bool IsComplete
        {
            get { return _interactionSaveData.TimesCompleted > 0; }
        }

        public int TimesCompleted
        {
            get { return _interactionSaveData.TimesCompleted; }
            set { _interactionSaveData.TimesCompleted = value; }
        }

        public EntityID Id
        {
            get { return id; }
        }

        public Guid Guid
        {
            get { return id.Guid; }
        }

        public string GuidAsString
        {
            get { return id.GuidAsString; }
        }

        void Awake()
        {
        }

        /// <summary>
        /// Creates an empty record only when none exists, so a record already loaded is kept.
        /// </summary>
        void OnEnable()
        {
            if (_interactionSaveData == null)
                _interactionSaveData = new InteractionSaveData();
        }

        void Start()
        {
            if (Application.isPlaying)
            {
                Load();
            }
        }

        /// <summary>
        /// Collects each distinct asset referenced by the four dependency arrays. Only the
        /// inhibitor array is checked for null, so the other three must be assigned when this runs.
        /// </summary>
        public List<InteractionSO> GetReferencedSOList()
        {
            var prereqs = new List<InteractionSO>();
            for (int i = 0; i < _preRequisites.Length; i++)
            {
                prereqs.AddUnique(_preRequisites[i]);
            }

            for (int i = 0; i < _aggregates.Length; i++)
            {
                prereqs.AddUnique(_aggregates[i]);
            }

            for (int i = 0; i < _terminationRequisites.Length; i++)
            {
                prereqs.AddUnique(_terminationRequisites[i]);
            }

            if (_inhibitors != null)
            {
                for (int i = 0; i < _inhibitors.Length; i++)
                {
                    prereqs.AddUnique(_inhibitors[i]);
                }
            }

            return prereqs;
        }

        public void Load()
        {
            string jsonData = null;

            // An existing record is replaced wholesale by the stored JSON; with none stored, a
            // fresh record is used.
            if (Singleton<SaveDataManager>.Instance.GetJsonData(Guid, out jsonData))
            {
                _interactionSaveData = JsonUtility.FromJson<InteractionSaveData>(jsonData);
            }
            else
            {
                _interactionSaveData = new InteractionSaveData();
            }
        }

        public void Save()
        {
            _interactionSaveData.Save(Guid);
        }

        /// <summary>
        /// A new GUID is made only when none is stored, in the 32-hex-digit no-hyphen N format, so
        /// an asset keeps its identity and save-data key. Returns whether the id accepted the
        /// string.
        /// </summary>
        public bool InitGuid()
        {
            if (string.IsNullOrEmpty(_guidAsString))
            {
                Guid guid = Guid.NewGuid();
                _guidAsString = guid.ToString("N");
            }

            bool correct = id.Restore(_guidAsString);
            return correct;
        }

        /// <summary>
        /// Set at runtime by the manager or the wrapper and not saved with the asset.
        /// </summary>
        [NonSerialized] private Interaction _interaction;

        // Interactions that are required to be "completed" before this one can be entered
        // It is assumed all prerequisites are required unless specified otherwise
        [SerializeField] private InteractionSO[] _preRequisites;

        // Interactions that are required to be "completed" before this one can be exited
        // It is assumed all termination requisites are required, as soon as an interaction completes, the interaction exits
        [SerializeField] private InteractionSO[] _terminationRequisites;

        // Interactions that are needed (by member objects) before this one can be entered
        [SerializeField] private InteractionSO[] _aggregates;

        // If these are enabled this interaction may not be entered (disregard other conditions)
        [SerializeField] private InteractionSO[] _inhibitors;

        /// <summary>
        /// -1 means every entry is required.
        /// </summary>
        [SerializeField] private int numPrerequisitesRequired = -1;
        [SerializeField] private int numAggregatesRequired = -1;

        [SerializeField, HideInInspector]
        private string _guidAsString;

        [SerializeField, HideInInspector] private EntityID id = new EntityID();
        /// <summary>
        /// Not serialized into the asset; it lives only in memory between Load and Save.
        /// </summary>
        [NonSerialized] private InteractionSaveData _interactionSaveData;
    }
}
