/*
 * Runs queued drawing actions from OnDrawGizmos: actions from Enqueue run on every call, while
 * those from EnqueueInstant run once and are then cleared. Both lists are created in Awake, so
 * enqueuing needs Awake to have run.
 */
using System;
using UnityEngine;

public class DrawGizmoBehaviour : MonoBehaviour
{
	public void Enqueue(Action action)
	{
		this._queue.Add(action);
	}

	public void EnqueueInstant(Action action)
	{
		this._queueInstant.Add(action);
	}

	private void Awake()
	{
		this._queue = new System.Collections.Generic.List<Action>();
		this._queueInstant = new System.Collections.Generic.List<Action>();
	}

	private void OnDrawGizmos()
	{
		foreach (Action action in this._queue)
		{
			action.Invoke();
		}
		foreach (Action action2 in this._queueInstant)
		{
			action2.Invoke();
		}
		this._queueInstant.Clear();
	}

	private System.Collections.Generic.List<Action> _queue;

	private System.Collections.Generic.List<Action> _queueInstant;
}
