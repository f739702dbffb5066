/*
 * Handler shape for model RowAdded events: the sender plus RowAddedArgs.
 */
namespace Clutter {
	using System;

	public delegate void RowAddedHandler(object o, Clutter.RowAddedArgs args);
}
