/*
 * Queues actions, timers and coroutine tasks from any caller and runs them from Update. Each Call
 * adds its item to a pending list while holding that list's lock. Update moves pending items into
 * working lists, then ticks timers until they finish, runs each action once and starts each task
 * once. Tasks start on the MonoBehaviour set by Init, so Init must run before the first task is
 * started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class MonoDispatcher
{
		private List<Timer> _timersAdd = new List<Timer>();

		private List<Action> _actionsAdd = new List<Action>();

		private List<Task> _tasksAdd = new List<Task>();

		private List<Timer> _timers = new List<Timer>();

		private List<Action> _actions = new List<Action>();

		private List<Task> _tasks = new List<Task>();

		public MonoBehaviour mono;

		public void Init(MonoBehaviour mono)
		{
			this.mono = mono;
		}

		public void Call(Action action)
		{
			lock (_actionsAdd)
			{
				if (action != null)
				{
					_actionsAdd.Add(action);
				}
			}
		}

		public Timer Call(float duration, Action onComplete, Action<float> onUpdate = null, bool isLooped = false, bool useRealTime = false, MonoBehaviour autoDestroyOwner = null)
		{
			lock (_timersAdd)
			{
				Timer timer = new Timer(duration, onComplete, onUpdate, isLooped, useRealTime, autoDestroyOwner);
				_timersAdd.Add(timer);
				return timer;
			}
		}

		public Task Call(IEnumerator c)
		{
			lock (_tasksAdd)
			{
				Task task = new Task(c);
				_tasksAdd.Add(task);
				return task;
			}
		}

		/// <summary>
		/// Items queued while Update runs, including items queued by an action it invokes, wait in
		/// the pending lists until the next Update.
		/// </summary>
		public void Update()
		{
			lock (_timersAdd)
			{
				_timers.AddRange(_timersAdd);
				_timersAdd.Clear();
			}
			for (int i = 0; i < _timers.Count; i++)
			{
				_timers[i].Update();
			}
			// A timer stays in the list and is ticked on every Update until its isDone is true.
			_timers.RemoveAll((Timer t) => t.isDone);
			lock (_actionsAdd)
			{
				_actions.AddRange(_actionsAdd);
				_actionsAdd.Clear();
			}
			for (int j = 0; j < _actions.Count; j++)
			{
				if (_actions[j] != null)
				{
					_actions[j]();
				}
			}
			_actions.Clear();
			lock (_tasksAdd)
			{
				_tasks.AddRange(_tasksAdd);
				_tasksAdd.Clear();
			}
			for (int k = 0; k < _tasks.Count; k++)
			{
				_tasks[k].Start(mono);
			}
			// Tasks are removed from the list right after Start, so the list hands each task to
			// the MonoBehaviour only once.
			_tasks.Clear();
		}
}
