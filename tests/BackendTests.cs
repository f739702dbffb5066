/*
 * Exercises the default Backend and the InputDevice lookup. SettingsReadBack sets four properties
 * on the shared default backend. It expects each one to read back unchanged, and the font and
 * resolution changes to raise their events exactly once each. CoreDevicesAreFoundById takes the
 * core pointer and keyboard ids straight from Clutter. It expects InputDevice.GetForId to return a
 * device with that id and type, and null for an id that has no device.
 */
namespace Clutter.Tests {
	using System;
	using System.Runtime.InteropServices;
	using NUnit.Framework;

	[TestFixture]
	public class BackendTests {

		[DllImport("libclutter-1.0.so.0")]
		static extern IntPtr clutter_device_manager_get_default();

		[DllImport("libclutter-1.0.so.0")]
		static extern IntPtr clutter_device_manager_get_core_device(IntPtr manager, InputDeviceType type);

		[DllImport("libclutter-1.0.so.0")]
		static extern int clutter_input_device_get_device_id(IntPtr device);

		[Test]
		public void SettingsReadBack ()
		{
			Backend backend = Backend.Default;
			int font_changed = 0, resolution_changed = 0;
			backend.FontChanged += delegate { font_changed++; };
			backend.ResolutionChanged += delegate { resolution_changed++; };
			backend.DoubleClickDistance = 7;
			backend.DoubleClickTime = 321;
			backend.FontName = "Sans 13";
			backend.Resolution = 120;
			Assert.AreEqual (7, backend.DoubleClickDistance);
			Assert.AreEqual (321, backend.DoubleClickTime);
			Assert.AreEqual ("Sans 13", backend.FontName);
			Assert.AreEqual (120, backend.Resolution);
			Assert.AreEqual (1, font_changed);
			Assert.AreEqual (1, resolution_changed);
		}

		// The core devices that Clutter finds on the display, found as Clutter's callers do.
		[TestCase (InputDeviceType.PointerDevice)]
		[TestCase (InputDeviceType.KeyboardDevice)]
		public void CoreDevicesAreFoundById (InputDeviceType type)
		{
			// Chained native calls: the default manager, then its core device of the given type,
			// then that device's id.
			int id = clutter_input_device_get_device_id (clutter_device_manager_get_core_device (clutter_device_manager_get_default (), type));
			InputDevice device = InputDevice.GetForId (id);
			Assert.AreEqual (id, device.DeviceId);
			Assert.AreEqual (type, device.DeviceType);
			Assert.IsNull (InputDevice.GetForId (9999));
		}
	}
}
