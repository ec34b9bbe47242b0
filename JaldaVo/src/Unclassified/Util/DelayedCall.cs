using System.Runtime.CompilerServices;

namespace Unclassified.Util
{
	/// <summary>
	/// A delayed call to a defined callback method (object).
	/// </summary>
	/// <typeparam name="T">The data type to pass to the callback when it is called.</typeparam>
	public class DelayedCall<T> : DelayedCall
	{
		/// <summary>
		/// A custom type of callback method.
		/// </summary>
		/// <param name="data">The custom data as set in <see cref="DelayedCall{T}.Create"/> or <see cref="DelayedCall{T}.Reset"/>.</param>
		public delegate void Callback(T data);

		#region Fields

		/// <summary>
		/// The custom callback, or <c>null</c> if not set.
		/// </summary>
		private Callback callback;

		/// <summary>
		/// The custom data to pass to the callback.
		/// </summary>
		private T data;

		#endregion Fields

		#region Public static methods

		/// <summary>
		/// Creates a delayed call for the given callback method and the given custom data.
		/// The <see cref="System.Windows.Threading.Dispatcher"/> of the current thread is used.
		/// After the given delay, the method will be called on the <see cref="System.Windows.Threading.Dispatcher"/>
		/// thread and the created <see cref="DelayedCall"/> object gets disposed.
		/// </summary>
		/// <param name="cb">The callback method to call.</param>
		/// <param name="data">The data to pass to the callback method.</param>
		/// <param name="milliseconds">The delay time in milliseconds.</param>
		/// <returns>The created <see cref="DelayedCall{T}"/> object.</returns>
		public static DelayedCall<T> Create(Callback cb, T data, int milliseconds)
		{
			// Create does not start the timer; a caller must call Start, or use the static Start,
			// before the callback can run.
			DelayedCall<T> dc = new DelayedCall<T>();
			PrepareDCObject(dc, milliseconds, false);
			dc.callback = cb;
			dc.data = data;
			return dc;
		}

		/// <summary>
		/// Creates a delayed call for the given callback method and the given custom data.
		/// The synchronization context of the current thread is used.
		/// After the given delay, the method will be called in an asynchronous manner on
		/// the synchronization context thread and the created <see cref="DelayedCall"/>
		/// object gets disposed.
		/// </summary>
		/// <param name="cb">The callback method to call.</param>
		/// <param name="data">The data to pass to the callback method.</param>
		/// <param name="milliseconds">The delay time in milliseconds.</param>
		/// <returns>The created <see cref="DelayedCall{T}"/> object.</returns>
		public static DelayedCall<T> CreateAsync(Callback cb, T data, int milliseconds)
		{
			DelayedCall<T> dc = new DelayedCall<T>();
			// This passing true is the only difference from Create; callback and data are set the
			// same way.
			PrepareDCObject(dc, milliseconds, true);
			dc.callback = cb;
			dc.data = data;
			return dc;
		}

		/// <summary>
		/// Creates and starts a delayed call for the given callback method and the given
		/// custom data. The <see cref="System.Windows.Threading.Dispatcher"/> of the current
		/// thread is used. After the given delay, the method will be called on the
		/// <see cref="System.Windows.Threading.Dispatcher"/> thread and the created
		/// <see cref="DelayedCall"/> object gets disposed.
		/// </summary>
		/// <param name="cb">The callback method to call.</param>
		/// <param name="data">The data to pass to the callback method.</param>
		/// <param name="milliseconds">The delay time in milliseconds.</param>
		/// <returns>The created <see cref="DelayedCall{T}"/> object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static DelayedCall<T> Start(Callback cb, T data, int milliseconds)
		{
			DelayedCall<T> dc = Create(cb, data, milliseconds);
			dc.Start();
			return dc;
		}

		/// <summary>
		/// Creates and starts a delayed call for the given callback method and the given
		/// custom data. The synchronization context of the current thread is used.
		/// After the given delay, the method will be called in an asynchronous manner on
		/// the synchronization context thread and the created <see cref="DelayedCall"/>
		/// object gets disposed.
		/// </summary>
		/// <param name="cb">The callback method to call.</param>
		/// <param name="data">The data to pass to the callback method.</param>
		/// <param name="milliseconds">The delay time in milliseconds.</param>
		/// <returns>The created <see cref="DelayedCall{T}"/> object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static DelayedCall<T> StartAsync(Callback cb, T data, int milliseconds)
		{
			DelayedCall<T> dc = CreateAsync(cb, data, milliseconds);
			dc.Start();
			return dc;
		}

		#endregion Public static methods

		#region Event handler

		/// <summary>
		/// Called when the timer has fired without being cancelled or reset.
		/// </summary>
		protected override void OnFire()
		{
			// The callback runs later on the captured context, not on the timer thread, so Cancel
			// or Reset may happen between the timer firing and this posted delegate running.
			context.Post(delegate(object state)
			{
				// The cancelled flag is checked again under timerLock so that a call cancelled
				// after the timer fired but before the post ran is dropped.
				lock (timerLock)
				{
					if (isCancelled)
						return;
				}

				// The lock is released before the callback runs, and data is read at this moment,
				// so the callback gets the value most recently set by Reset.
				if (callback != null)
					callback(data);
			}, null);
		}

		#endregion Event handler

		#region Start/cancel methods

		/// <summary>
		/// Cancels the timer and resets the time to count down from and starts it again.
		/// </summary>
		/// <param name="data">The new data to pass to the callback method.</param>
		/// <param name="milliseconds">The new delay time in milliseconds.</param>
		public void Reset(T data, int milliseconds)
		{
			// Cancel, the new data and delay, and Start all happen under timerLock, so the
			// cancelled check in OnFire never interleaves with a partial reset.
			lock (timerLock)
			{
				Cancel();
				this.data = data;
				Milliseconds = milliseconds;
				Start();
			}
		}

		#endregion Start/cancel methods
	}
}
