/*
 * Handler shape for timeline MarkerReached events: sender plus MarkerReachedArgs.
 */
namespace Clutter {
	using System;

	public delegate void MarkerReachedHandler(object o, Clutter.MarkerReachedArgs args);
}
