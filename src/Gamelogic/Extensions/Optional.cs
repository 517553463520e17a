/*
 * Declares serializable, non-generic subclasses of the generic Optional for int, float, string,
 * GameObject, two vector types and MonoBehaviour, alongside an empty non-generic Optional class
 * that shares the name.
 */
using System;
using Gamelogic.Extensions.Internal;
using UnityEngine;

namespace Gamelogic.Extensions
{
	public class Optional {	}

	[Serializable]
	public class OptionalInt : Optional<int> { }

	[Serializable]
	public class OptionalFloat : Optional<float> { }

	[Serializable]
	public class OptionalString : Optional<string> { }

	[Serializable]
	public class OptionalGameObject : Optional<GameObject> { }

	[Serializable]
	public class OptionalVector2 : Optional<Vector2> { }

	[Serializable]
	public class OptionalVector3 : Optional<Vector3> { }

	[Serializable]
	public class OptionalMonoBehaviour : Optional<MonoBehaviour> { }
}
