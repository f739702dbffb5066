/*
 * Holds the native ClutterEvent pointer that a signal hands on, valid while that signal is
 * emitted. glib-sharp calls New for a boxed ClutterEvent argument, which picks the subclass that
 * fits the event's type.
 */
namespace Clutter {
	using System;
	using System.Runtime.InteropServices;

	public class Event : GLib.IWrapper {

		IntPtr handle;

		public Event(IntPtr raw)
		{
			handle = raw;
		}

		public IntPtr Handle {
			get {
				return handle;
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern int clutter_event_type(IntPtr raw);

		public static Clutter.Event New(IntPtr raw)
		{
			// ClutterEventType: 1 and 2 are a key press and release, 4 and 5 an enter and a leave.
			switch (clutter_event_type (raw)) {
			case 1:
			case 2:
				return new Clutter.KeyEvent (raw);
			case 4:
			case 5:
				return new Clutter.CrossingEvent (raw);
			default:
				return new Clutter.Event (raw);
			}
		}
	}
}
