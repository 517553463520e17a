/*
 * Component that relays string cues, string commands and HUD display requests to a
 * FightChoreographer, passing itself along with cues and commands. Until
 * RegisterFightChoreographer sets the choreographer, every call is dropped without effect.
 */
using UnityEngine;

namespace fenlarix.rip
{
    public sealed class PairedAnim : MonoBehaviour
	{
		FightChoreographer	fightChoreographer;
	
		// Start is called before the first frame update
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
		}
		
		public void RegisterFightChoreographer( FightChoreographer inFC )
		{
			// A later call replaces the earlier choreographer.
			fightChoreographer = inFC;
		}
		
		public void CueReply( string cue )
		{
			if ( fightChoreographer != null )
			{
				fightChoreographer.PairedAnimCueTriggered( this, cue );
			}		
		}

		public void Command( string commandString ) {
			if ( fightChoreographer != null )
			{
				fightChoreographer.Command( this, commandString );
			}		
		}

		public void ShowHUD(float duration) {
			if ( fightChoreographer != null )
			{
				fightChoreographer.AnimEventShowHUD(duration);
			}
		}
	}
}
