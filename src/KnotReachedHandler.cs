/*
 * Handler shape for path KnotReached events: sender plus KnotReachedArgs.
 */
namespace Clutter {
	using System;

	public delegate void KnotReachedHandler(object o, Clutter.KnotReachedArgs args);
}
