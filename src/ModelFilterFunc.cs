/*
 * Row test for a model filter; returning true keeps that row visible.
 */
namespace ClutterSharp {
	using System;

	public delegate bool ModelFilterFunc(Clutter.Model model, Clutter.ModelIter iter);
}
