using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace fenlarix.rip.ui
{
/// <summary>
/// Tracks the open GUI views, one entry per state, with CurrentState on top.
/// </summary>
public sealed class GuiViewStack : MonoBehaviour
{
	private Stack<EGuiViewState> _stack = new Stack<EGuiViewState>();
	private List<EGuiViewState> _tempStateList;
	private EGuiViewState _currentState;

	// Accessors


	public EGuiViewState CurrentState
	{
		get { return _currentState; }
	}

	public bool Contains(EGuiViewState state)
	{
		if (_stack == null || _stack.Count == 0)
		{
			return false;
		}

		return _stack.Contains(state);
	}

	public Stack<EGuiViewState> Stack { get { return _stack; } }

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Puts the state stack in the default states you would expect to see when the scene loads.
	/// Need to call this when a scene loads or you will get unexplained GUI behaviour.
	/// </summary>
	public void ResetStateStack()
	{
		_stack.Clear();
		_currentState = EGuiViewState.None;
	}

	public bool Push(EGuiViewState state, IInteraction interaction)
	{
		if (_stack == null)
		{
			Debug.LogWarning("Stack is null!");
			return false;
		}

		// Duplicates are refused so Pop can remove a state by value without ambiguity.
		if (_stack.Contains(state))
		{
			Debug.LogWarning("Multiples of the same state on the stack is not supported!");
			return false;
		}

		_stack.Push(state);

		_currentState = state;

		return true;
	}

	public bool Pop(EGuiViewState state, IInteraction interaction)
	{
		if (_stack == null)
		{
			Debug.LogWarning("Stack is null!");
			return false;
		}

		// Can only Pop on stacks bigger than 1 nodes.
		if (_stack.Count == 1)
		{
			Debug.LogWarning("Trying to pop last element of stack!");
			return false;
		}

		if (!_stack.Contains(state))
		{
			Debug.LogWarning("Stack does not contain state " + state);
			return false;
		}


		// Hack to pop specific items in a stack.
		// Convert to list, pop whatever was requsted, flip, convert back to stack. 
		_tempStateList = new List<EGuiViewState>(_stack);
		// Building a list from a stack lists it top first, so reversing restores the bottom-first
		// order the Stack constructor expects.
		_tempStateList.Remove(state);
		_tempStateList.Reverse();
		_stack = new Stack<EGuiViewState>(_tempStateList);

		// First on a Stack gives the top, so the current state becomes the new top after removal.
		_currentState = _stack.First();

		return true;
	}
}
}
