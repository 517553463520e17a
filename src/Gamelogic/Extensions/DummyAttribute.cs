/*
 * Empty PropertyAttribute that carries no data and serves as a marker Unity can match to a
 * property drawer.
 */
using UnityEngine;

namespace Gamelogic.Extensions
{
	public class DummyAttribute : PropertyAttribute { }
}
