/*
 * Keeps one set of Ink global variable values shared by every registered story and persists that
 * set. InitStory adds a story, seeds variables the shared set lacks from it, overwrites the ones
 * it already has with the shared values and observes every variable; DeinitStory detaches the
 * story again. VariableObserver records each change, copies it into the other active stories and
 * saves. QueryVariableState answers comparisons against the shared values only. AwakeSingleton
 * loads the identifier asset whose Id both Save and Load read.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Ink.Runtime;

namespace fenlarix.rip
{
    public sealed class StoryStateController : Singleton<StoryStateController>
    {
        /// <summary>
        /// Set while InitStory or DeinitStory writes story variables, so observer callbacks raised
        /// in the meantime return early.
        /// </summary>
        private bool initialising = false;
        /// <summary>
        /// Guards VariableObserver against re-entry while it writes the new value into other
        /// stories.
        /// </summary>
        private bool observing = false;

        private EntityID_SO EIDSO_StoryStateData = null;

        private StoryStateData data = new StoryStateData();

        public StoryStateController() : base()
        {
        }

        protected override void AwakeSingleton()
        {
            base.AwakeSingleton();

            Singleton<StoryStateController>.Persist = true;
            Singleton<StoryStateController>.Instance.AttachStoryStateIdentifier();
        }

        public void InitStory(Story story)
        {
            if (!story)
            {
                Debug.LogError("StoryStateController.InitStory called with no story!");
                return;
            }

            initialising = true;

            data.activeStories.Add(story);

            // The shared count only sets the starting capacity; the list collects variables whose
            // shared value must replace the story's own.
            List<string> variablesReset = new List<string>(data.globalVariablesState.Count);

            VariablesState varState = story.variablesState;

            foreach (string variable in varState)
            {
                object otherValue;

                // Example: the shared state already holds gold = 5 and the new story declares gold
                // = 0, so gold is queued and later set to 5; a variable the shared state lacks is
                // added with the story's current value.
                if (data.globalVariablesState.TryGetValue(variable, out otherValue))
                {
                    variablesReset.Add(variable);
                }
                else
                {
                    data.globalVariablesState.Add(variable, story.variablesState[variable]);
                }


                story.ObserveVariable(variable, VariableObserver);
            }

            // This runs while initialising is still set, so these writes are not echoed back
            // through VariableObserver.
            foreach (string variable in variablesReset)
            {
                story.variablesState[variable] = data.globalVariablesState[variable];
            }

            Save();

            initialising = false;
        }

        public void DeinitStory(Story story)
        {
            if (!story)
            {
                Debug.LogError("StoryStateController.DeinitStory called with no story!");
                return;
            }

            initialising = true;

            story.RemoveVariableObserver(VariableObserver);
            data.activeStories.Remove(story);

            Save();

            initialising = false;
        }

        private void VariableObserver(string variable, object newValue)
        {
            if (initialising)
            {
                return;
            }

            if (observing)
            {
                return;
            }

            observing = true;

            Debug.LogFormat("StoryState.VariableObserver: {0} = {1}",
                variable,
                newValue.ToString());

            data.globalVariablesState[variable] = newValue;

            // With a single active story there is nowhere to copy to; otherwise the loop also
            // writes into the story that raised the change, and the observing flag keeps that
            // write from recursing.
            if (data.activeStories.Count > 1)
            {
                foreach (Story story in data.activeStories)
                {
                    VariablesState varState = story.variablesState;

                    if (varState.GlobalVariableExistsWithName(variable))
                    {
                        varState[variable] = newValue;
                    }
                }
            }

            Save();

            observing = false;
        }

        public static void SetVariableState<T>(Story story, string variable, T value)
        {
            if (!story)
            {
                Debug.LogError("StoryStateController.SetVariableState called with no story!");
                return;
            }

            story.variablesState[variable] = value;
        }

        public enum QueryType
        {
            IsTrue,
            IsFalse,
            EqualTo,
            NotEqualTo,
            GreaterThan,
            GreaterThanEqualTo,
            LessThan,
            LessThanEqualTo,
        }

        public bool QueryVariableState<T>(string variable, QueryType query, T other) where T : System.IComparable
        {
            bool result = false;

            {
                object otherValue;
                // A variable missing from the shared state gives false for every query, IsFalse
                // included.
                if (data.globalVariablesState.TryGetValue(variable, out otherValue))
                {
                    IComparable comparable = (IComparable)otherValue;

                    switch (query)
                    {
                        // Query values not listed below fall through to the IsTrue test.
                        case QueryType.IsTrue:
                        default:
                            // Truth means the value does not compare equal to the zero of its own
                            // stored type.
                            result = (comparable != null && comparable.CompareTo(ZeroOf(otherValue)) != 0);
                            break;
                        case QueryType.IsFalse:
                            result = (comparable != null && comparable.CompareTo(ZeroOf(otherValue)) == 0);
                            break;

                        // other must have the stored value's own type: a stored int 5 with
                        // GreaterThan and other 3 gives 5.CompareTo(3) > 0, which is true, while a
                        // float other makes Int32.CompareTo throw.
                        case QueryType.EqualTo:
                            result = (comparable != null && comparable.CompareTo(other) == 0);
                            break;
                        case QueryType.NotEqualTo:
                            result = (comparable != null && comparable.CompareTo(other) != 0);
                            break;
                        case QueryType.GreaterThan:
                            result = (comparable != null && comparable.CompareTo(other) > 0);
                            break;
                        case QueryType.GreaterThanEqualTo:
                            result = (comparable != null && comparable.CompareTo(other) >= 0);
                            break;
                        case QueryType.LessThan:
                            result = (comparable != null && comparable.CompareTo(other) < 0);
                            break;
                        case QueryType.LessThanEqualTo:
                            result = (comparable != null && comparable.CompareTo(other) <= 0);
                            break;
                    }

                }
            }

            return result;
        }

        public void Save()
        {
            data.Save(EIDSO_StoryStateData.Id);
        }

        public void Load()
        {
            // Replaces the whole data object, including the shared values that QueryVariableState
            // reads.
            data = StoryStateData.Load(EIDSO_StoryStateData.Id);
        }

        /// <summary>
        /// Produces the zero that truth tests compare against: 0 for int, 0.0 for float, false for
        /// bool, and string.Empty for strings.
        /// </summary>
        private static object ZeroOf(object value)
        {
            return value is string ? string.Empty : Convert.ChangeType(0, value.GetType());
        }

        private void AttachStoryStateIdentifier()
        {
            // Loaded from a Resources folder by asset name; its Id keys every Save and Load.
            EIDSO_StoryStateData = Resources.Load<EntityID_SO>("EIDSO_StoryStateData");
        }
    }
}
