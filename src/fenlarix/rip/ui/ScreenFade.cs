/*
 * Screen fade component that sets the alpha of a required Image's colour. Fade adds tasks to a
 * list, NextTask takes them from the front in order and returns Stop once the list is empty, and
 * DoTask maps each task to a fade state. Awake must run before any alpha change, as it caches the
 * Image and its base colour.
 */
using System.ComponentModel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{ 
    [RequireComponent ( typeof( Image ))]

    public sealed class ScreenFade : MonoBehaviour
    {
        public enum Type
        {
            FadeIn,
            FadeInOut,
            FadeOut,
            FadeOutIn,
        }

        enum ScreenFadeState
        {
            Idle,
            FadingIn,
            In,
            FadingOut,
            Out,
        }

        enum ScreenFadeTask
        {
            FadeIn,
            FadeOut,
            Stop
        }

        ScreenFadeState _state;

        Image _image;

        Color _colour;

        float _currentAlpha = 0.0f;
        float _targetAlpha = 0.0f;

        float _inAlpha;

        List<ScreenFadeTask>    _taskList = new List<ScreenFadeTask>();

        void Awake () 
        {
            _image = GetComponent<Image>();
            // Only the RGB of this cached colour is reused; SetAlpha rebuilds the colour with a
            // new alpha each time.
            _colour = _image.color;
        }

        void Start () 
        {
        }

        void Update ()
        {
            switch( _state )
            {
                case ScreenFadeState.FadingIn:
                break;
            }
        }

        void SetState(ScreenFadeState state)
        {
            if (state == _state)
                return;
        }

        void SetAlpha (float fAlpha)
        {
            // For example, a white image given SetAlpha(0.5) becomes (1,1,1,0.5) whatever alpha it
            // had before.
            _image.color = new Color(_colour.r, _colour.g, _colour.b, fAlpha);
        }

        public void InImmediate()   { SetAlpha(_inAlpha); }
        public void OutImmediate()  { }

        public void Fade(ScreenFadeData screenFadeData)
        {
            switch (screenFadeData._type)
            {
                case Type.FadeIn:   _taskList.Add(ScreenFadeTask.FadeIn);  break;
            }

            // Takes the oldest queued task, not necessarily the one just added; with an empty list
            // the result is Stop.
            DoTask(NextTask());
        }

        void DoTask(ScreenFadeTask task)
        {
            switch (task)
            {
                case ScreenFadeTask.FadeIn:
                    SetState(ScreenFadeState.FadingIn);
                    break;
                case ScreenFadeTask.FadeOut:
                    SetState(ScreenFadeState.FadingOut);
                    break;
                case ScreenFadeTask.Stop:
                    SetState(ScreenFadeState.Idle);
                    break;
                default:
                    // Reachable only if an int outside the three defined values is cast to
                    // ScreenFadeTask.
                    throw new InvalidEnumArgumentException(task.ToString(), (int)task, typeof(ScreenFadeTask));
            }
        }

        ScreenFadeTask NextTask()
        {
            ScreenFadeTask task = ScreenFadeTask.Stop;

            // The count check keeps an empty list from being indexed, leaving the Stop default as
            // the result.
            if(0 < _taskList.Count)
            {
                task = _taskList[0];
                _taskList.RemoveAt(0);
            }

            return task;
        }
    } // class ScreenFade : MonoBehaviour
} // namespace fenlarix.rip.ui
