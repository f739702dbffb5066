/*
 * Checks interface wrappers against Clutter. MasterClock's GType must name Clutter's native type.
 * StageWindowAdapter must wrap a managed implementor and share its handle, and it must reject the
 * handle of a Stage, which is not a stage window.
 */
namespace Clutter.Tests {
	using System;
	using NUnit.Framework;

	[TestFixture]
	public class AdapterTests {

		[Test]
		public void MasterClockTypeIsClutters ()
		{
			Assert.AreEqual ("ClutterMasterClock", MasterClock.GType.ToString ());
		}

		/// <summary>
		/// Implements the interface in managed code only, so it needs no members.
		/// </summary>
		class Window : GLib.Object, StageWindowImplementor {
		}

		[Test]
		public void StageWindowAdapterWrapsImplementors ()
		{
			Window window = new Window ();
			StageWindowAdapter adapter = (StageWindowAdapter) StageWindowAdapter.GetObject (window);
			Assert.AreSame (window, adapter.Implementor);
			Assert.AreEqual (window.Handle, adapter.Handle);
			Assert.AreEqual (window.Handle, new StageWindowAdapter (window.Handle).Handle);
			Stage stage = new Stage ();
			Assert.Throws<ArgumentException> (delegate { new StageWindowAdapter (stage.Handle); });
			stage.Destroy ();
		}
	}
}
