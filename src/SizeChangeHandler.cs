/*
 * Handler shape for SizeChange events: the sender plus SizeChangeArgs.
 */
namespace Clutter {
	using System;

	public delegate void SizeChangeHandler(object o, Clutter.SizeChangeArgs args);
}
