/*
 * Handler shape for LoadFinished events: the sender plus LoadFinishedArgs.
 */
namespace Clutter {
	using System;

	public delegate void LoadFinishedHandler(object o, Clutter.LoadFinishedArgs args);
}
