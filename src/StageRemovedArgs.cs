/*
 * Wraps signal arguments and reads the first one as a Clutter.Stage.
 */
namespace Clutter {
	public class StageRemovedArgs : GLib.SignalArgs {
		public Clutter.Stage Stage{
			get {
				return (Clutter.Stage) Args [0];
			}
		}

	}
}
