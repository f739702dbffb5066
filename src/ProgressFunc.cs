/*
 * Computes the value at progress between a and b into retval for an interval's value type, and
 * says whether it could.
 */
namespace Clutter {
	using System;

	public delegate bool ProgressFunc(GLib.Value a, GLib.Value b, double progress, ref GLib.Value retval);
}
