using System;

namespace Async
{
	/// <summary>
	/// Value that a Promise gives later. Callbacks given before it is resolved run when it is
	/// resolved; callbacks given after run at once.
	/// </summary>
	public interface Future<T>
	{
		Future<T> Then(Action<T> callback);

		/// <summary>
		/// Runs the next asynchronous step on the value; the returned Future gets that step's value.
		/// </summary>
		Future<TR> Then<TR>(Func<T, Future<TR>> callback);
	}

	public delegate void FutureCallback<T>(T value);
}
