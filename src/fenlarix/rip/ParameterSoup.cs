/*
 * Stores named animation-style parameters as floats and ints, keyed by Animator.StringToHash ids.
 * Bools are stored in the int table as counters. Methods that take a name resolve it through
 * ParameterIdHashes, so they return false or do nothing for names that were never added. Setters
 * that take an id create the entry if it is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace fenlarix.rip
{
	internal sealed class ParameterSoup
	{
		[SerializeField, HideInInspector]
		private Dictionary<string, int> ParameterIdHashes = new Dictionary<string, int>();

		[SerializeField, HideInInspector]
		private Dictionary<int, float> FloatParameters = new Dictionary<int, float>();

		[SerializeField, HideInInspector]
		private Dictionary<int, int> IntParameters = new Dictionary<int, int>();

		public ParameterSoup()
		{
		}

		private void AddHash(string name, out int id)
		{
			// The same name always gives the same id, so adding a name again resets its value to
			// zero.
			id = Animator.StringToHash(name);
			ParameterIdHashes[name] = id;
		}

		public void AddBool(string name, out int id)
		{
			AddHash(name, out id);
			// Bools and ints share IntParameters, so AddBool and AddInt with the same name use one
			// slot.
			IntParameters[id] = 0;
		}

		public void AddFloat(string name, out int id)
		{
			AddHash(name, out id);
			FloatParameters[id] = 0.0f;
		}

		public void AddInt(string name, out int id)
		{
			AddHash(name, out id);
			IntParameters[id] = 0;
		}

		public bool GetBool(string parameter, out bool value)
		{
			int id = 0;
			if (ParameterIdHashes.TryGetValue(parameter, out id))
			{
				return GetBool(id, out value);
			}
			value = false;
			return false;
		}

		public bool GetBool(int parameter)
		{
			bool value = false;
			GetBool(parameter, out value);
			return value;
		}

		public bool GetBool(int parameter, out bool value)
		{
			int count = 0;
			bool ret = IntParameters.TryGetValue(parameter, out count);
			// A bool reads true whenever its counter is above zero.
			value = count > 0;
			return ret;
		}

		public void SetBool(string parameter, bool value)
		{
			int id = 0;
			if (ParameterIdHashes.TryGetValue(parameter, out id))
			{
				SetBool(id, value);
			}
		}

		public void SetBool(int parameter, bool value)
		{
			int count = 0;
			IntParameters.TryGetValue(parameter, out count);

			// true adds one and false removes one, stopping at zero. Setting true twice and false
			// once leaves 1, which still reads true; a second false brings it to 0.
			IntParameters[parameter] = value ? ++count : System.Math.Max(0, count - 1);
		}

		public bool GetFloat(string parameter, out float value)
		{
			int id = 0;
			if (ParameterIdHashes.TryGetValue(parameter, out id))
			{
				return GetFloat(id, out value);
			}
			value = 0.0f;
			return false;
		}

		public float GetFloat(int parameter)
		{
			float value = 0.0f;
			GetFloat(parameter, out value);
			return value;
		}

		public bool GetFloat(int parameter, out float value)
		{
			return FloatParameters.TryGetValue(parameter, out value);
		}

		public void SetFloat(string parameter, float value)
		{
			int id = 0;
			if (ParameterIdHashes.TryGetValue(parameter, out id))
			{
				SetFloat(id, value);
			}
		}

		public void SetFloat(int parameter, float value)
		{
			FloatParameters[parameter] = value;
		}

		public bool GetInt(string parameter, out int value)
		{
			int id = 0;
			if (ParameterIdHashes.TryGetValue(parameter, out id))
			{
				return GetInt(id, out value);
			}
			value = 0;
			return false;
		}

		public int GetInt(int parameter)
		{
			int value = 0;
			GetInt(parameter, out value);
			return value;
		}

		public bool GetInt(int parameter, out int value)
		{
			// For a bool's id this returns the raw counter.
			return IntParameters.TryGetValue(parameter, out value);
		}

		public void SetInt(string parameter, int value)
		{
			int id = 0;
			if (ParameterIdHashes.TryGetValue(parameter, out id))
			{
				SetInt(id, value);
			}
		}

		public void SetInt(int parameter, int value)
		{
			IntParameters[parameter] = value;
		}

	}
}
