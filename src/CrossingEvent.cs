/*
 * A pointer entering or leaving an actor.
 */
namespace Clutter {
	using System;

	public class CrossingEvent : Clutter.Event {

		public CrossingEvent(IntPtr raw) : base(raw) {}
	}
}
