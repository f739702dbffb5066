/*
 * A key press or release event.
 */
namespace Clutter {
	using System;

	public class KeyEvent : Clutter.Event {

		public KeyEvent(IntPtr raw) : base(raw) {}
	}
}
