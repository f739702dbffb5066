/*
 * Handler shape for media Error events: sender plus ErrorArgs.
 */
namespace Clutter {
	using System;

	public delegate void ErrorHandler(object o, Clutter.ErrorArgs args);
}
