using System;

namespace Async
{
    /// <summary>
    /// Represent task which will be completed in the future and provide interface for doing this.
    /// </summary>
    /// <typeparam name="ReturnType">Tpye of return value.</typeparam>
	public partial class Promise<ReturnType>
	{
		private partial class FutureImpl<ReturnType> : Future<ReturnType>
		{
		}

		/// <summary>
		/// One Future per Promise, so Future and Defer both return the same instance.
		/// </summary>
		private readonly FutureImpl<ReturnType> _future;

		/// <summary>
		/// Create unfulfilled Promise instance with hidden Future instance.
		/// </summary>
		public Promise()
		{
			this._future = new FutureImpl<ReturnType>();
		}

		/// <summary>
		/// Get promised Future instance. It exist in one Promise instance. Some progress tracking can use that.
		/// </summary>
		public Future<ReturnType> Future { get { return this._future; } }

		public Future<ReturnType> Defer()
		{
			return this._future;
		}

		public void Resolve(ReturnType value)
		{
			this._future.Resolve(value);
		}

		public void Reject(Exception reason)
		{
			this._future.Reject(reason);
		}
	}
}
