/*
 * Declares concrete, serializable subclasses of the generic InspectorList for common element
 * types, so fields can be declared with a closed, non-generic type. The non-generic InspectorList
 * here is an empty class that shares the name.
 */
using System;
using System.Collections.Generic;
using Gamelogic.Extensions.Internal;
using UnityEngine;

namespace Gamelogic.Extensions
{
	[Serializable]
	[Version(2,5,0)]
	public class InspectorList {}

	[Serializable]
	[Version(2, 5, 0)]
	public class IntList : InspectorList<int> { }

	[Serializable]
	[Version(2, 5, 0)]
	public class FloatList : InspectorList<float> { }

	[Serializable]
	[Version(2, 5, 0)]
	public class StringList : InspectorList<string> { }

	[Serializable]
	[Version(2, 5, 0)]
	public class ObjectList : InspectorList<UnityEngine.Object> {	}

	[Serializable]
	[Version(2, 5, 0)]
	public class MonoBehaviourList : InspectorList<MonoBehaviour> { }

	[Serializable]
	[Version(2, 5, 0)]
	public class ColorList : InspectorList<Color>
	{
		/// <summary>
		/// The parameterless constructor seeds the list from Utils.DefaultColors, while the second
		/// constructor takes a caller-supplied set of colours instead.
		/// </summary>
		public ColorList() : base(Utils.DefaultColors) { }

		public ColorList(IEnumerable<Color> defaultColors)	: base(defaultColors) { }
	}

	[Serializable]
	[Version(2, 5, 0)]
	public class Vector2List : InspectorList<Vector2> { }

	[Serializable]
	[Version(2, 5, 0)]
	public class Vector3List : InspectorList<Vector3> { }

	[Serializable]
	[Version(2, 5, 0)]
	public class Vector4List : InspectorList<Vector4> { }
}
