using UnityEngine;

namespace fenlarix.rip
{
    public delegate void InteractionStarted(IInteraction interaction);
    public delegate void InteractionEnded(IInteraction interaction);
    public delegate void InteractionExited(IInteraction interaction);

    /// <summary>
    /// A piece of gameplay wrapped by an Interaction: it starts by its trigger type, runs and ends.
    /// </summary>
    public interface IInteraction
    {
        event InteractionStarted OnInteractionStarted;
        event InteractionEnded OnInteractionEnded;
        event InteractionExited OnInteractionExited;

        Interaction Wrapper { get; set; }
        InteractionTrigger TriggerType { get; }
        bool BlockingMovement { get; }
        bool Active { get; }
        bool Running { get; }

        void OnAwake();
        void OnInitialise();
        void OnStart();

        bool OnTargetReached(GameObject other);
        bool OnTriggerEnter(GameObject other);
        void OnTriggerExit(GameObject other);
        bool OnUISelect();
        bool OnAutoStart();
        bool OnStartOnly();
        bool OnCustomStart();

        void OnAggregateStart(IInteraction aggregate);
        void OnAggregateEnd(IInteraction aggregate);
        void OnTerminationRequisiteEnd(IInteraction terminationRequisite);
    }
}
