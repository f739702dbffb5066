/*
 * Tests the Media interface through MediaAdapter, over a native media player from the stub
 * library. Each test gets a fresh player that its wrapper owns and that is disposed afterwards.
 * RunLoop runs the main loop under a ten-second guard. The tests cover mapping a filename to a
 * URI, playing to end of stream with property reads and a seek, the Error signal for a missing
 * file, and refusing objects that are not media.
 */
namespace Clutter.Tests {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using NUnit.Framework;

	[TestFixture]
	public class MediaTests {

		// The media player stand-in of stubs/, the native object that a caller hands in.
		[DllImport("libclutter-stubs.so")]
		static extern IntPtr stub_media_player_new();

		static string Clip {
			get {
				// DataFile joins ../tests with ../stubs/clip.ogg, so the path resolves to
				// stubs/clip.ogg, one level above the assembly's folder.
				return SetUp.DataFile ("../stubs/clip.ogg");
			}
		}

		GLib.Object player;

		[SetUp]
		public void NewPlayer ()
		{
			// With owned set to true, the wrapper takes over the reference that the native
			// constructor returned.
			player = GLib.Object.GetObject (stub_media_player_new (), true);
		}

		// Stops the player, so that no message of its stream reaches a later test.
		[TearDown]
		public void DisposePlayer ()
		{
			player.Dispose ();
		}

		// Runs the main loop until the handler quits it, or ten seconds have gone by.
		static void RunLoop ()
		{
			// The timeout id is kept so the guard can be removed once the loop ends; otherwise it
			// could quit a later test's loop.
			uint timeout = GLib.Timeout.Add (10000, delegate { Main.Quit (); return false; });
			Main.Run ();
			GLib.Source.Remove (timeout);
		}

		[Test]
		public void FilenameReadsBackAsUri ()
		{
			Media media = MediaAdapter.GetObject (player);
			media.Filename = Clip;
			// A plain file path comes back as the absolute file URI that System.Uri builds from
			// it.
			Assert.AreEqual (new Uri (Clip).AbsoluteUri, media.Uri);
			media.Uri = "file:///tmp/other.ogg";
			Assert.AreEqual ("file:///tmp/other.ogg", media.Uri);
		}

		[Test]
		public void PlaysToTheEnd ()
		{
			Media media = MediaAdapter.GetObject (player);
			List<string> seen = new List<string> ();
			bool eos = false;
			media.Eos += delegate {
				eos = true;
				Main.Quit ();
			};
			media.Filename = Clip;
			// Set before playback and checked after end of stream, where it still reads 0.5.
			media.AudioVolume = 0.5;
			media.Playing = true;
			// At 300 ms into a clip whose Duration reads 1, progress should lie between 0 and 0.5;
			// the seek to 0.6 is checked 100 ms later.
			GLib.Timeout.Add (300, delegate {
				seen.Add ("duration " + media.Duration);
				seen.Add ("progress " + (media.Progress > 0 && media.Progress < 0.5));
				seen.Add ("seek " + media.CanSeek);
				seen.Add ("fill " + media.BufferFill);
				media.Progress = 0.6;
				return false;
			});
			GLib.Timeout.Add (400, delegate {
				seen.Add ("sought " + (media.Progress >= 0.6));
				return false;
			});
			RunLoop ();
			Assert.IsTrue (eos);
			// Playing still reads true after Eos.
			Assert.IsTrue (media.Playing);
			Assert.AreEqual (0.5, media.AudioVolume);
			// Entries arrive in timeout order, the 300 ms ones before the 400 ms one.
			Assert.AreEqual (new string[] {"duration 1", "progress True", "seek True", "fill 1", "sought True"}, seen.ToArray ());
		}

		[Test]
		public void MissingFileRaisesError ()
		{
			Media media = MediaAdapter.GetObject (player);
			string message = null;
			media.Error += delegate (object o, ErrorArgs args) {
				// A GError: its domain, its code, then its message.
				message = Marshal.PtrToStringAnsi (Marshal.ReadIntPtr (args.Error, 8));
				Main.Quit ();
			};
			// No file exists at this path, so the loop ends on Error rather than Eos.
			media.Filename = "/missing.ogg";
			RunLoop ();
			StringAssert.Contains ("not found", message);
		}

		[Test]
		public void RefusesObjectsThatAreNoMedia ()
		{
			Timeline timeline = new Timeline (10);
			// A Timeline is a GObject but not media, so both the lookup and the adapter
			// constructor throw ArgumentException.
			Assert.Throws<ArgumentException> (delegate { MediaAdapter.GetObject (timeline); });
			Assert.Throws<ArgumentException> (delegate { new MediaAdapter (timeline.Handle); });
		}
	}
}
