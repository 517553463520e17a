/*
 * Data-free PropertyAttribute that tags serialized fields for a property drawer.
 */
using UnityEngine;

namespace Gamelogic.Extensions
{
	public class HighlightAttribute : PropertyAttribute { }
}
