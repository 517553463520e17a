/*
 * Walks a queue of boot screens found among this object's children. On Start it snaps the FadeOut
 * component to fully faded, shows the first queued screen and fades back in. Screens are taken
 * from the front of the queue, so each one is returned once.
 */
using fenlarix.rip.ui;
using System.Collections.Generic;
using UnityEngine;

public sealed class BootSequenceManager : MonoBehaviour
{
    private List<BootSequenceScreenController> _bootSequenceScreens;
    private fenlarix.rip.FadeOut _fadeOut;
    private BootSequenceScreenController _currentBootSequenceScreen;

    private void Awake()
    {
        this._fadeOut = GetComponent<fenlarix.rip.FadeOut>();

        // GetComponentsInChildren returns matches in hierarchy order, and that order is the
        // display order. Copying them into a List lets GetNextScreen remove each one from the
        // front.
        this._bootSequenceScreens = new List<BootSequenceScreenController>(GetComponentsInChildren<BootSequenceScreenController>());
    }

    private void Start()
    {
        this._fadeOut.TriggerFadeOut(0.0f);

        this._currentBootSequenceScreen = this.GetNextScreen();

        if (this._currentBootSequenceScreen)
        {
            if (this._currentBootSequenceScreen)
                this._currentBootSequenceScreen.Show();

            this._fadeOut.TriggerFadeIn();
        }
    }

    private void Update()
    {

    }

    public void OnFadeOutComplete()
    {

    }

    private BootSequenceScreenController GetNextScreen()
    {
        BootSequenceScreenController newScreen = null;

        if (this._bootSequenceScreens.Count > 0)
        {
            newScreen = this._bootSequenceScreens[0];
            this._bootSequenceScreens.RemoveAt(0);
        }

        return newScreen;
    }
}
