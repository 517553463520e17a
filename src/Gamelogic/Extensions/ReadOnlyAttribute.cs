/*
 * Data-free PropertyAttribute limited to fields, marking them for a property drawer.
 */
using Gamelogic.Extensions.Internal;
using UnityEngine;
using System;

namespace Gamelogic.Extensions
{
	[Version(2, 5, 0)]

	[AttributeUsage(AttributeTargets.Field)]
	public class ReadOnlyAttribute : PropertyAttribute { }
}
