/*
 * Wraps a native power-button library around one background thread, which the constructor starts.
 * That thread opens the native side, then loops: it arms standby mode, blocks in the native wait,
 * and when the wait returns asks the registered callback what to do. A false result wakes from
 * standby and a true result switches to suspend mode. Dispose clears the loop flag, calls the
 * native stop and joins the thread, which closes the native side as it exits.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace IconPowerButtonControl
{
	public class IconPowerButton : IDisposable
	{
		public delegate bool OnIkonStandby();

		/// <summary>
		/// Runs on the monitor thread, not the caller's. When null, nothing happens after a wait
		/// and the loop arms standby again.
		/// </summary>
		public OnIkonStandby ikonStandbyCallback;

		private Thread eventThread;

		private bool runThread = true;

		private bool disposed = false;

		[DllImport("NativeIconPowerButtonControl.dll", EntryPoint = "NativeIconPowerButton_Start")]
		private static extern void NativeIconPowerButton_Start();

		[DllImport("NativeIconPowerButtonControl.dll", EntryPoint = "NativeIconPowerButton_Stop")]
		private static extern void NativeIconPowerButton_Stop();

		[DllImport("NativeIconPowerButtonControl.dll", EntryPoint = "NativeIconPowerButton_Close")]
		private static extern void NativeIconPowerButton_Close();

		[DllImport("NativeIconPowerButtonControl.dll", EntryPoint = "NativeIconPowerButton_SetStandbyMode")]
		private static extern void NativeIconPowerButton_SetStandbyMode();

		[DllImport("NativeIconPowerButtonControl.dll", EntryPoint = "NativeIconPowerButton_WakeFromStandby")]
		private static extern void NativeIconPowerButton_WakeFromStandby();

		[DllImport("NativeIconPowerButtonControl.dll", EntryPoint = "NativeIconPowerButton_SetSuspendMode")]
		private static extern void NativeIconPowerButton_SetSuspendMode();

		[DllImport("NativeIconPowerButtonControl.dll", EntryPoint = "NativeIconPowerButton_Wait")]
		private static extern void NativeIconPowerButton_Wait();

		public IconPowerButton()
		{
			eventThread = new Thread(PowerMonitorThread);
			eventThread.IsBackground = true;
			eventThread.Start();
		}

		~IconPowerButton()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed) {
				// Cleared before the native stop so that, once the wait returns, the loop skips
				// the callback and ends.
				runThread = false;
				NativeIconPowerButton_Stop();
				// Blocks until the monitor thread has finished, including its native close.
				eventThread.Join();
			}
			disposed = true;
		}

		private void PowerMonitorThread()
		{
			try {
				NativeIconPowerButton_Start();
				
				while (runThread) {
					NativeIconPowerButton_SetStandbyMode();
					NativeIconPowerButton_Wait();
					
					// Checked again after the wait so that a disposal during the wait does not run
					// the callback.
					if (runThread && ikonStandbyCallback != null) {
						if (!ikonStandbyCallback()) {
							NativeIconPowerButton_WakeFromStandby();
						}
						else {
							NativeIconPowerButton_SetSuspendMode();
						}
					}
				}
			
			} finally {
				// Runs even if the callback throws, so the native side is closed however the loop
				// ends.
				NativeIconPowerButton_Close();
			}
		}
	}
}
