/*
 * Handler shape for KeyReleaseEvent signals on actors: sender plus KeyReleaseEventArgs.
 */
namespace Clutter {
	using System;

	public delegate void KeyReleaseEventHandler(object o, Clutter.KeyReleaseEventArgs args);
}
