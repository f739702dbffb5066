/*
 * Comparer for Model.SetSort; the sign of the result orders two cells.
 */
namespace ClutterSharp {
	using System;

	public delegate int ModelSortFunc(Clutter.Model model, GLib.Value a, GLib.Value b);
}
