/*
 * Handler shape for StageManager StageAdded events: sender plus StageAddedArgs.
 */
namespace Clutter {
	using System;

	public delegate void StageAddedHandler(object o, Clutter.StageAddedArgs args);
}
