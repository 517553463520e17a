using System.Collections.Generic;
using UnityEngine;



namespace fenlarix.rip
{
    /// <summary>
    /// Serializable collection of Overworld-playable characters and associated data about
    /// which characters are playable ["PlayableCharacters"]
    /// </summary>
    [System.Serializable]
    public sealed class PlayableCharacters
    {
        [SerializeField]
        private EntitySO leader;
        /// <summary>
        /// Player-dictated overworld playable character who currently leads
        /// D-pad input
        /// </summary>
        public EntitySO Leader
        {
            // A leader that was removed from the playable set reads as null here, although the
            // field itself still holds it.
            get => (null != leader && playableCharacters.ContainsKey(leader))? leader : null;
            // Adding first guarantees that the new leader has a node in leaderOrder, so NextLeader
            // can step from it.
            set { this.Add(value); leader = value; }
        }

        // Guaranteed access to next-in-line leader for fast O(1) lookups
        private LinkedListNode<EntitySO> nextInLine = null;

        /// <summary>
        /// Dictionary of character entitySO keys and a LinkedListNode reference to their location in
        /// order list. Enforces uniqueness within leaderOrder, and allows
        /// minimal loop-through reads.
        /// </summary>
        private Dictionary<EntitySO, LinkedListNode<EntitySO>> playableCharacters = new Dictionary<EntitySO, LinkedListNode<EntitySO>>();

        /// <summary>
        /// Ordered list of playable characters, in the order in which they take the lead.
        /// </summary>
        private LinkedList<EntitySO> leaderOrder = new LinkedList<EntitySO>();
        
        public IEnumerable<EntitySO> Entities => playableCharacters.Keys;
        /// <summary>
        /// Does our collection contain the target character?
        /// </summary>
        /// <param name="character">The character we want to check.</param>
        /// <returns>TRUE: character is in PlayableCharacters. FALSE: character not in
        /// PlayableCharacters</returns>
        public bool Contains(EntitySO character)
        {
            LinkedListNode<EntitySO> currentNode;
            // A null or destroyed character counts as contained, so callers such as Add treat it
            // as nothing to do.
            return !character || (playableCharacters.TryGetValue(character, out currentNode) && null != currentNode);
        }

        /// <summary>
        /// Adds a - presumably overworld-playable - Character to the ordered
        /// list of "characters" directed by input
        /// </summary>
        public void Add(EntitySO character)
        {
            LinkedListNode<EntitySO> currentNode;
            // Null, or we are already in
            if(!character || (playableCharacters.TryGetValue(character, out currentNode) && null != currentNode)) return;

            // else we don't exist in our dictionary - add and slot us in before our Leader
            // BTW we only "care" about which character is next in line, current leader is more "in the moment" and can be modified on the fly
            // The extra attention is because we ideally want O(1) access time for all this IF POSSIBLE

            // Do we have a leader? If so then Insert ourselves before the leader
            if(leader && playableCharacters.TryGetValue(leader, out currentNode) && null != currentNode)
            {
                // Putting the newcomer just before the leader makes it the last to lead in the
                // rotation. With order A,B and leader A, adding C gives C,A,B.
                playableCharacters[character] = leaderOrder.AddBefore(currentNode, character);
            }
            else
            {
                // Else for some reason we don't, so just add to the back of the line
                playableCharacters[character] = leaderOrder.AddLast(character);
            }
        }

        /// <summary>
        /// Removes a - presumably overworld-playable - Character from the ordered
        /// list of "characters" directed by input
        /// </summary>
        public void Remove(EntitySO character)
        {
            if(!character) return;
            LinkedListNode<EntitySO> currentNode;
            playableCharacters.TryGetValue(character, out currentNode);
            playableCharacters.Remove(character);
            if(null != currentNode)
            {
                // Check for fast queue lookup invalidation  (basically ensuring nextInLine is always valid since it is supposed to be a O(1), no-loop lookup)
                if(character == leader || currentNode == nextInLine)
                {
                    // then we are about to remove the leader! Backup before removing
                    nextInLine = leaderOrder.Count > 1 ? (currentNode.Next ?? currentNode.List.First) : null;
                }
                leaderOrder.Remove(currentNode);
            }
        }


        /// <summary>
        /// Retrieves the next leader of the group. Checks to see if leader is removed from
        /// available [PlayableCharacters]
        /// </summary>
        /// <returns>The next Entity which should consider itself the Leader</returns>
        public EntitySO NextLeader()
        {
            // If we have a leader, that is in the dictionary
            // return the one in-front of him, means leaders rotate and thus if they die they get skipped over
            LinkedListNode<EntitySO> leaderNode;
            if(null != leader && playableCharacters.TryGetValue(leader, out leaderNode) && null != leaderNode)
            {
                // Wrapping from the last node back to First makes the order a cycle: A,B,C with
                // leader C moves to A.
                leaderNode = leaderNode.Next ?? leaderNode.List.First;
                leader = leaderNode.Value;
                return leader;
            }

            // we dont. so based on our last pass at it we know the next leader!
            // this just assumes our leaderOrder hasn't been modified (that also conforms to OO)

            if(null != nextInLine && playableCharacters.ContainsKey(nextInLine.Value))
            {
                leader = nextInLine.Value;
                // then take updated leader and move on the next person in line
                nextInLine = nextInLine.Next ?? nextInLine.List.First;
                return leader;
            }

            // else we dont have any info in our lead chain about who is the next leader, so just pick
            // the first one in order
            if(leaderOrder.Count > 0)
            {
                leader = leaderOrder.First?.Value;
            }

            // The getter is returned rather than the field, so an empty order gives null even when
            // a stale leader is still set.
            return Leader;
        }

        /// <summary>
        /// Reports our current leader of record; Null if none
        /// </summary>
        public EntitySO EstablishLeader()
        {
            // Keeps the current leader if it is still playable; otherwise it advances the
            // rotation.
            return null != leader && Contains(leader) ? leader : NextLeader();
        }
    }
}
