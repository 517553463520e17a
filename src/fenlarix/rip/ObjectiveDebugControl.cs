/*
 * Each frame writes the current chapter, scene and time-of-day stack, then every objective with
 * its tasks indented beneath it, each line colored by state.
 */
using System.Text;
using UnityEngine;

namespace fenlarix.rip
{
	public sealed class ObjectiveDebugControl : DebugControl
	{
		protected override void UpdateDebugInfo()
        {
			string colorInactive = "<color=#ff00ffff>";
			string colorActive = "<color=#00ffffff>";
			string colorComplete = "<color=#00ff00ff>";

			debugText = "// Game State\n";

			var gameState = GameState.Instance;
			// The game-state block is skipped when no instance exists, which leaves just its
			// header.
			if(gameState)
			{
				StringBuilder sb = new StringBuilder(string.Empty, 128);
				// Every name is followed by a comma and a space, the last one included.
				foreach(var item in GameState.CurrentTimeOfDayStack)
				{
					sb.Append(item.name);
					sb.Append(", ");
				}

				debugText += string.Format(
					"{0} chapter: {1} scene: {2} time of day stack: {3} </color>\n\n\n",
					colorActive,
					GameState.CurrentChapter.name,
					GameState.CurrentScene,
					sb.ToString()
				);
			}

			debugText += "// Objectives\n";

			var objectives = ObjectiveGraph.Instance;
			if(objectives)
			{
				foreach(var item in objectives.Objectives)
				{
					// Color precedence is complete, then active, then inactive, so an item that is
					// complete and still active shows as complete.
					string color = item.Complete ? colorComplete : item.Active ? colorActive : colorInactive;
					debugText += string.Format(
						"{0} {1} \"{2}\" active: {3} complete: {4}</color>\n",
						color,
						item.name.PadRight(24),
						item.UIData.title.PadRight(24),
						item.Active.ToString().PadRight(5),
						item.Complete.ToString().PadRight(5)
					);

					// Tasks are marked with > and reuse the padded column layout of their
					// objective.
					foreach(var e in item.Tasks)
					{
						color = e.Complete ? colorComplete : e.Active ? colorActive : colorInactive;
						debugText += string.Format(
							"{0} > {1}  \"{2}\" active: {3} complete: {4}</color>\n",
							color,
							e.name.PadRight(24),
							e.UIData.title.PadRight(24),
							e.Active.ToString().PadRight(5),
							e.Complete.ToString().PadRight(5)
						);
					}
				}
			}

			debugText += "\n\n";
		}
	}
}
