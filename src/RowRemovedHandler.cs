/*
 * Handler shape for model RowRemoved events: the sender plus RowRemovedArgs.
 */
namespace Clutter {
	using System;

	public delegate void RowRemovedHandler(object o, Clutter.RowRemovedArgs args);
}
