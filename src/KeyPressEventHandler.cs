/*
 * Handler shape for KeyPressEvent signals on actors: sender plus KeyPressEventArgs.
 */
namespace Clutter {
	using System;

	public delegate void KeyPressEventHandler(object o, Clutter.KeyPressEventArgs args);
}
