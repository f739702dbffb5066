/*
 * Per-row callback for Model.Foreach; returning false stops the walk early.
 */
namespace ClutterSharp {
	using System;

	public delegate bool ModelForeachFunc(Clutter.Model model, Clutter.ModelIter iter);
}
