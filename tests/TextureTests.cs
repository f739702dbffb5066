/*
 * NUnit tests for the Clutter Texture binding, covering its constructors, file and raw-pixel
 * loading, property round trips, scripting and signals. Shared helpers turn a texture's base size
 * into a "WxH" string and upload opaque black RGBA pixels through a pinned buffer. One test reads
 * the pixels back directly from Cogl to check a one-pixel patch. Tests that make a texture from an
 * actor, or that load asynchronously, first show a Stage and then destroy it.
 */
namespace Clutter.Tests {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using NUnit.Framework;

	[TestFixture]
	public class TextureTests {

		/// <summary>
		/// Reads the texture's pixels through Cogl directly, so the check does not go through the
		/// Clutter binding.
		/// </summary>
		[DllImport("libcogl.so.20")]
		static extern int cogl_texture_get_data(IntPtr texture, Cogl.PixelFormat format, uint rowstride, byte[] data);

		static string Image {
			get {
				return SetUp.DataFile ("texture.png");
			}
		}

		/// <summary>
		/// Returns the size as a single string, such as "4x2", so one assertion checks both
		/// dimensions.
		/// </summary>
		static string BaseSize (Texture texture)
		{
			int width, height;
			texture.GetBaseSize (out width, out height);
			return width + "x" + height;
		}

		// Sets a width x height texture of opaque black RGBA pixels.
		static void SetBlack (Texture texture, int width, int height)
		{
			// A new array is all zeros, so every RGB byte is already black.
			byte[] pixels = new byte [width * height * 4];
			// Starting at index 3 and stepping by 4 touches only the alpha bytes. For 3x2 that is
			// 3, 7, …, 23 of 24 bytes.
			for (int i = 3; i < pixels.Length; i += 4)
				pixels [i] = 255;
			// Pinning stops the GC from moving the array while native code reads it through the
			// raw pointer. The finally block frees the handle even if the call throws.
			GCHandle pinned = GCHandle.Alloc (pixels, GCHandleType.Pinned);
			try {
				// A rowstride of width*4 and 4 bytes per pixel describe tightly packed RGBA with
				// alpha present.
				texture.SetFromRgbData (pinned.AddrOfPinnedObject (), true, width, height, width * 4, 4, TextureFlags.None);
			} finally {
				pinned.Free ();
			}
		}

		[Test]
		public void ConstructorsLoadOrRefuse ()
		{
			Assert.AreEqual ("0x0", BaseSize (new Texture ()));
			Texture loaded = new Texture (Image);
			Assert.AreEqual ("4x2", BaseSize (loaded));
			Assert.AreEqual (Cogl.PixelFormat.Rgba8888Pre, loaded.PixelFormat);
			// A texture of an actor needs that actor realized: a shown stage is.
			Stage stage = new Stage ();
			stage.Show ();
			Assert.AreNotEqual (IntPtr.Zero, new Texture (stage).Handle);
			stage.Destroy ();
			// The error message is expected to contain the path that failed to load.
			GLib.GException error = Assert.Throws<GLib.GException> (delegate { new Texture ("/missing.png"); });
			StringAssert.Contains ("/missing.png", error.Message);
			Assert.Throws<GLib.GException> (delegate { loaded.SetFromFile ("/missing.png"); });
			Assert.AreNotEqual (0, Texture.ErrorQuark ());
		}

		[Test]
		public void DataChangesTheTexture ()
		{
			Texture texture = new Texture ();
			Assert.IsTrue (texture.SetFromFile (Image));
			Assert.AreEqual ("4x2", BaseSize (texture));
			SetBlack (texture, 3, 2);
			Assert.AreEqual ("3x2", BaseSize (texture));
			// Writes a single 1x1 pixel at x=1, y=1 from a 4-byte buffer whose rowstride is 4.
			Assert.IsTrue (texture.SetAreaFromRgbData (new byte[] {10, 20, 30, 255}, true, 1, 1, 1, 1, 4, 4, TextureFlags.None));
			byte[] pixels = new byte [3 * 2 * 4];
			// A rowstride of 12 is 3 pixels × 4 bytes, which matches the 3x2 texture.
			cogl_texture_get_data (texture.CoglTexture, Cogl.PixelFormat.Rgba8888Pre, 12, pixels);
			// Pixel (1,1) starts at 1×12 + 1×4 = byte 16.
			Assert.AreEqual (new byte[] {10, 20, 30, 255}, new ArraySegment<byte> (pixels, 16, 4));
			// Byte 0 is the red value of pixel (0,0), which must still be the black set by
			// SetBlack.
			Assert.AreEqual (0, pixels [0]);
			GLib.GException error = Assert.Throws<GLib.GException> (delegate { texture.SetFromYuvData (IntPtr.Zero, 2, 2, TextureFlags.YuvFlagYuv2); });
			StringAssert.Contains ("YUV", error.Message);
			// Setting the Filename property reloads the image, so the size returns to 4x2.
			texture.Filename = Image;
			Assert.AreEqual ("4x2", BaseSize (texture));
		}

		[Test]
		public void PropertiesReadBack ()
		{
			Texture texture = new Texture (Image), other = new Texture (Image);
			texture.SyncSize = false;
			texture.KeepAspectRatio = true;
			texture.SetRepeat (true, false);
			bool repeat_x, repeat_y;
			texture.GetRepeat (out repeat_x, out repeat_y);
			Assert.IsTrue (repeat_x && texture.RepeatX);
			Assert.IsFalse (repeat_y || texture.RepeatY);
			texture.RepeatY = true;
			texture.LoadAsync = true;
			texture.LoadDataAsync = true;
			texture.CoglTexture = other.CoglTexture;
			texture.CoglMaterial = other.CoglMaterial;
			texture.FilterQuality = TextureQuality.High;
			Assert.IsFalse (texture.SyncSize);
			Assert.IsTrue (texture.KeepAspectRatio);
			Assert.IsTrue (texture.RepeatY);
			Assert.AreEqual (TextureQuality.High, texture.FilterQuality);
			Assert.IsTrue (texture.LoadAsync);
			Assert.IsTrue (texture.LoadDataAsync);
			Assert.AreEqual (other.CoglTexture, texture.CoglTexture);
			Assert.AreEqual (other.CoglMaterial, texture.CoglMaterial);
			// An unsliced texture has no tile waste.
			Assert.IsFalse (texture.DisableSlicing);
			Assert.AreEqual (-1, texture.TileWaste);
			Assert.AreEqual (-1, texture.MaxTileWaste);
		}

		[Test]
		public void ScriptableSetsIdAndCustomProperty ()
		{
			Texture texture = new Texture ();
			texture.Id = "picture";
			texture.SetCustomProperty (new Script (), "repeat-x", new GLib.Value (true));
			Assert.AreEqual ("picture", texture.Id);
			Assert.IsTrue (texture.RepeatX);
		}

		[Test]
		public void SignalsReportChanges ()
		{
			Texture texture = new Texture ();
			List<string> seen = new List<string> ();
			texture.SizeChange += delegate (object o, SizeChangeArgs args) { seen.Add ("size " + args.Width + "x" + args.Height); };
			texture.PixbufChange += delegate { seen.Add ("pixbuf"); };
			texture.LoadFinished += delegate (object o, LoadFinishedArgs args) {
				seen.Add ("loaded " + (args.Error == IntPtr.Zero));
				// A synchronous load raises this handler when no main loop is running, so Quit is
				// called only inside a loop.
				if (Main.Level () > 0)
					Main.Quit ();
			};
			SetBlack (texture, 3, 2);
			// A synchronous data upload fires the size change, then the pixbuf change, then the
			// finished load.
			Assert.AreEqual (new string[] {"size 3x2", "pixbuf", "loaded True"}, seen.ToArray ());
			seen.Clear ();
			// An asynchronous load finishes as a shown stage is drawn.
			Stage stage = new Stage ();
			stage.Show ();
			texture.LoadAsync = true;
			texture.SetFromFile (Image);
			// Ends the loop after 5 seconds if the load never finishes. Returning false removes
			// the timeout.
			GLib.Timeout.Add (5000, delegate { Main.Quit (); return false; });
			Main.Run ();
			stage.Destroy ();
			CollectionAssert.Contains (seen, "size 4x2");
			// The finished-load signal must come after any size change.
			Assert.AreEqual ("loaded True", seen [seen.Count - 1]);
		}

		/// <summary>
		/// Records each virtual handler call and chains to the base, so the default handling still
		/// runs.
		/// </summary>
		class RecordingTexture : Texture {
			public List<string> Calls = new List<string> ();

			protected override void OnSizeChange (int width, int height)
			{
				Calls.Add ("size " + width + "x" + height);
				base.OnSizeChange (width, height);
			}

			protected override void OnPixbufChange ()
			{
				Calls.Add ("pixbuf");
				base.OnPixbufChange ();
			}

			protected override void OnLoadFinished (IntPtr error)
			{
				Calls.Add ("loaded");
				base.OnLoadFinished (error);
			}
		}

		[Test]
		public void SubclassOverridesAreCalled ()
		{
			RecordingTexture texture = new RecordingTexture ();
			texture.SetFromFile (Image);
			// The overrides fire in the same order as the signals do for a synchronous load.
			Assert.AreEqual (new string[] {"size 4x2", "pixbuf", "loaded"}, texture.Calls.ToArray ());
		}
	}
}
