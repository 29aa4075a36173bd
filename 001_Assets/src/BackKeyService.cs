/*
 * Runs the back action when Escape is pressed, which is also the hardware back key. While any
 * layer holds a lock nothing runs. Otherwise only the most recently added handler runs, and
 * DefaultAction runs only when no handlers exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

public class BackKeyService : SingletonMonoBehaviour<BackKeyService>
{
	public Action DefaultAction;

	private List<Action> handlerStack = new List<Action>();
	private List<BackKeyLayer> lockList = new List<BackKeyLayer>();

	public bool IsLock
	{
		get
		{
			return this.lockList.Count > 0;
		}
	}

	public void Clear()
	{
		DefaultAction = null;
		handlerStack.Clear();
		lockList.Clear();
	}

	public void AddHandler(Action action)
	{
		handlerStack.Add(action);
	}

	public void RemoveHandler(Action action)
	{
		if (handlerStack.Contains(action))
		{
			handlerStack.Remove(action);
		}
	}

	public void ExecuteDefaultAction()
	{
		if (DefaultAction != null)
		{
			DefaultAction();
		}
	}

	public void Lock(BackKeyLayer layer)
	{
		// A layer is recorded once, so a single Unlock releases it.
		if (!lockList.Contains(layer))
		{
			lockList.Add(layer);
		}
	}

	public void Unlock(BackKeyLayer layer)
	{
		if (lockList.Contains(layer))
		{
			lockList.Remove(layer);
		}
	}

	private void Execute()
	{
		if (IsLock)
		{
			return;
		}

		if (handlerStack.Count > 0)
		{
			// Earlier handlers are skipped; a null entry on top means nothing runs, not even
			// DefaultAction.
			var action = handlerStack.Last();
			if (action != null)
			{
				action();
			}
		}
		else if (DefaultAction != null)
		{
			DefaultAction();
		}
	}

	private void Update()
	{

		//Escorバックキーは、ハードウェアのバックキーの場合はEsc。
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Execute();
		}
	}
}
