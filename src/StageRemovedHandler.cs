/*
 * Handler shape for StageManager StageRemoved events: sender plus StageRemovedArgs.
 */
namespace Clutter {
	using System;

	public delegate void StageRemovedHandler(object o, Clutter.StageRemovedArgs args);
}
