/*
 * Timeline playable behaviour that carries a post-processing profile to the graph.
 */
namespace fenlarix.rip
{
	using System;
	using UnityEngine.Playables;
	using UnityEngine.PostProcessing;

	[Serializable]
	public class PPSControlBehaviour : PlayableBehaviour
	{
		public PostProcessingProfile profile;
	}
}
