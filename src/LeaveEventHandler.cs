/*
 * Handler shape for LeaveEvent signals on actors: sender plus LeaveEventArgs.
 */
namespace Clutter {
	using System;

	public delegate void LeaveEventHandler(object o, Clutter.LeaveEventArgs args);
}
