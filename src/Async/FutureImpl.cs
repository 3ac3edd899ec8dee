/*
 * Keeps a Promise's outcome and the callbacks waiting on it. Resolve or Reject settles it once and
 * runs the callbacks queued so far. Listen queues callbacks or, once settled, runs the matching
 * one at once. Then<TR> chains a step by feeding that step's outcome into a new Promise.
 */
using System;

namespace Async
{
	public partial class Promise<ReturnType>
	{
		/// <summary>
		/// The state half of the Future that a Promise hands out: it keeps the outcome and the
		/// waiting callbacks. Only the first Resolve or Reject counts.
		/// </summary>
		private partial class FutureImpl<ReturnType>
		{
			private bool _done;
			private ReturnType _value;
			private Exception _error;
			private Action<ReturnType> _onResolve;
			private Action<Exception> _onReject;

			public void Resolve(ReturnType value)
			{
				// A second Resolve or Reject returns here, so the first outcome and the callbacks
				// it ran stand.
				if (_done) return;
				_done = true;
				_value = value;
				// Both handler fields are cleared before the call, so a Then made inside the
				// callback sees _done and takes Listen's settled branches.
				var callback = _onResolve;
				_onResolve = null;
				_onReject = null;
				if (callback != null) callback(value);
			}

			public void Reject(Exception reason)
			{
				if (_done) return;
				_done = true;
				_error = reason;
				var callback = _onReject;
				_onResolve = null;
				_onReject = null;
				if (callback != null) callback(reason);
			}

			private void Listen(Action<ReturnType> onResolve, Action<Exception> onReject)
			{
				if (!_done)
				{
					// Each Then appends to the multicast delegate, so the callbacks run in the
					// order given. A null onReject from Then(Action) adds nothing.
					_onResolve += onResolve;
					_onReject += onReject;
				}
				else if (_error == null) onResolve(_value);
				else if (onReject != null) onReject(_error);
			}

			public Future<ReturnType> Then(Action<ReturnType> callback)
			{
				Listen(callback, null);
				return this;
			}

			public Future<TR> Then<TR>(Func<ReturnType, Future<TR>> callback)
			{
				var next = new Promise<TR>();
				Listen(value =>
				{
					var step = callback(value) as Promise<TR>.FutureImpl<TR>;
					if (step != null) step.Listen(next.Resolve, next.Reject);
				}, next.Reject);
				return next.Future;
			}
		}
	}
}
