/*
 * Wraps the native Clutter stage-state type lookup as a GLib.GType.
 */
namespace Clutter {

	using System;

	internal class StageStateGType {
		[global::System.Runtime.InteropServices.DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_stage_state_get_type ();

		public static GLib.GType GType {
			get {
				// The native lookup runs on every access, without caching.
				return new GLib.GType(clutter_stage_state_get_type());
			}
		}
	}
}
