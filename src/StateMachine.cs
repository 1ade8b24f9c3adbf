/*
 * Keeps a stack of child state objects in which only the top one is active, and announces each
 * newly active state's name through m_stateChanged. Push hides the current top, Pop reveals the
 * state below it, and SetState collapses the stack to a single state.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

public class StateMachine : MonoBehaviour
{
	[SerializeField] GameObject m_defaultState;

	Stack<GameObject> m_states = new Stack<GameObject>();
	public UnityEvent<string> m_stateChanged = new UnityEvent<string>(); // Name of activated state

	void OnEnable()
	{
		StartCoroutine(disableChildrenAfterOneFrame());
	}

	IEnumerator disableChildrenAfterOneFrame()
	{
		// After the end of this frame, every child is deactivated and the stack is reset to the
		// default state.
		yield return new WaitForEndOfFrame();

		foreach (Transform c in transform)
		{
			c.gameObject.SetActive(false);
		}

		SetState(m_defaultState);
	}

	public void PushState(GameObject newState)
	{
		if (m_states.TryPeek(out GameObject removedState))
		{
			removedState.SetActive(false);
		}

		newState.SetActive(true);
		m_states.Push(newState);

		m_stateChanged?.Invoke(newState.name);
	}

	public void PopState(int count = 1)
	{
		// Popping as many states as the stack holds, or more, resets to the default state instead,
		// so the stack never empties. WaitingState relies on this with PopState(100).
		if (count >= m_states.Count)
		{
			SetState(m_defaultState);
			return;
		}

		for (int i = 0; i < count; i++) 
		{ 
			var state = m_states.Pop(); 
			state.SetActive(false); 
		}

		m_states.Peek().SetActive(true);

		m_stateChanged?.Invoke(m_states.Peek().name);
	}

	public void SetState(GameObject newState)
	{

		// Every stacked state is deactivated before the stack is replaced.
		foreach (var state in m_states) { state.SetActive(false); }

		m_states = new Stack<GameObject>(new GameObject[] { newState });

		newState.SetActive(true);

		m_stateChanged?.Invoke(newState.name);
	}
}
