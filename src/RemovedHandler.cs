/*
 * Handler shape for behaviour Removed events: sender plus RemovedArgs.
 */
namespace Clutter {
	using System;

	public delegate void RemovedHandler(object o, Clutter.RemovedArgs args);
}
