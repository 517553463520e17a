/*
 * Records links that each pair a story ConversationNode with a clip ConversationNode. Adding a
 * link first removes any existing link that holds either node in either role, so a non-null node
 * sits in at most one link.
 */
using System;
using System.Collections.Generic;

namespace fenlarix.rip {
    public class RepairNodeLink {
        public ConversationNode story;
        public ConversationNode clip;

        public RepairNodeLink( ConversationNode s, ConversationNode c ) {
            story = s;
            clip = c;
        }

        /// <summary>
        /// A node matches whether it is stored as the story or the clip.
        /// </summary>
        public bool Contains( ConversationNode node ) {
            return ( story == node || clip == node );
        }
    }

    public class TalvozaInkRepairNodeLinker {
        public Ink.Runtime.Story ink;
        private List<RepairNodeLink> linkList = new List<RepairNodeLink>();

        public List<RepairNodeLink> LinkList
        {
            get { return linkList; }
        }

        /// <summary>
        /// The list is replaced rather than cleared, so any list fetched earlier through LinkList
        /// keeps its old entries.
        /// </summary>
        public void Reset() {
            ink = null;
            linkList = new List<RepairNodeLink>();
        }

        public void AddLink (ConversationNode s, ConversationNode c) {
            // For example, with (A,B) stored, AddLink(B,C) removes (A,B) and adds (B,C).
            RepairNodeLink currentLink = GetLink ( s );
            if ( currentLink != null ) {
                linkList.Remove ( currentLink );
            }
            currentLink = GetLink ( c );
            if ( currentLink != null ) {
                linkList.Remove ( currentLink );
            }
            RepairNodeLink link = new RepairNodeLink ( s, c );
            linkList.Add ( link );
        }

        public RepairNodeLink GetLink ( ConversationNode node ) {
            // Null matches nothing, so links with null nodes are never replaced.
            if ( node == null ) { return null; }

            foreach ( RepairNodeLink link in linkList ) {
                if ( link.Contains (node) ) { return link; }
            }
            return null;
        }

    }
}
