/*
 * Handler shape for model RowChanged events: the sender plus RowChangedArgs.
 */
namespace Clutter {
	using System;

	public delegate void RowChangedHandler(object o, Clutter.RowChangedArgs args);
}
