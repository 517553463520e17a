/*
 * Contract for the interaction menu on an interaction point. It is initialised from point data,
 * enables the whole menu or single interactions, and reports its layout type and GameObject.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
    public interface IInteractionGUI
    {
        void Initialise(InteractionPointData interactionPointData);
        void EnableInteractionGui();
        void DisableInteractionGui();
        void EnableInteraction(IInteraction interaction);
        void DisableInteraction(IInteraction interaction);
        IInteraction[] Interactions { get; }
        InteractionGUIType GetGuiType();
        GameObject GetGameObject();
    }

    public enum InteractionGUIType
    {
        Navigation,
        Single,
        Multiple,
        Cluster
    }
}
