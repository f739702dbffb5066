/*
 * Checks that Main.Run enters one loop level, which a timeout sees as 1 while the loop runs, drops
 * back to 0 after Quit, and that Init's error quark is nonzero.
 */
namespace Clutter.Tests {
	using System;
	using NUnit.Framework;

	[TestFixture]
	public class MainTests {

		[Test]
		public void RunReturnsAfterQuit ()
		{
			int level = -1;
			GLib.Timeout.Add (10, delegate {
				level = Main.Level ();
				Main.Quit ();
				return false;
			});
			Main.Run ();
			Assert.AreEqual (1, level);
			Assert.AreEqual (0, Main.Level ());
		}

		[Test]
		public void InitErrorQuarkIsKnown ()
		{
			Assert.AreNotEqual (0, Init.ErrorQuark ());
		}
	}
}
