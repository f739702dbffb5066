/*
 * A short tour of the binding: a list model, a texture loaded from a file and moved along a path,
 * and a clip played by the media player stand-in of stubs/. Run it with `make run`, or as
 * `mono Example.exe IMAGE CLIP` beside Clutter.dll, Clutter.dll.config and libclutter-stubs.so.
 */
namespace ClutterExample {
	using System;
	using System.Runtime.InteropServices;
	using Clutter;

	public class Example {

		[DllImport("libclutter-stubs.so")]
		static extern IntPtr stub_media_player_new();

		public static int Main (string[] args)
		{
			if (Clutter.Main.Init () != InitError.Success)
				return 1;

			ListModel model = new ListModel (new GLib.GType[] {GLib.GType.String, GLib.GType.Int}, new string[] {"name", "score"});
			model.Appendv (1, new GLib.Value ("first"));
			model.Appendv (1, new GLib.Value ("second"));
			Console.WriteLine ("Model columns: {0}, {1}; rows: {2}", model.GetColumnName (0), model.GetColumnName (1), model.NRows);

			Texture texture = new Texture (args [0]);
			int width, height;
			texture.GetBaseSize (out width, out height);
			Console.WriteLine ("Texture size: {0}x{1}", width, height);

			// The timeline runs while a shown stage is drawn.
			Stage stage = new Stage ();
			stage.Show ();
			Timeline timeline = new Timeline (500);
			BehaviourPath path = new BehaviourPath (new Alpha (timeline, 1), new Path ("M 0 0 L 100 0 L 100 100"));
			path.Apply (texture);
			path.KnotReached += delegate (object o, KnotReachedArgs knot) {
				Console.WriteLine ("Knot reached: {0}", knot.KnotNum);
				if (knot.KnotNum == 2)
					Clutter.Main.Quit ();
			};
			timeline.Start ();
			Clutter.Main.Run ();

			GLib.Object player = GLib.Object.GetObject (stub_media_player_new (), true);
			Media media = MediaAdapter.GetObject (player);
			media.Eos += delegate {
				Console.WriteLine ("Clip duration: {0} s", media.Duration);
				Clutter.Main.Quit ();
			};
			media.Filename = args [1];
			media.Playing = true;
			Clutter.Main.Run ();
			player.Dispose ();
			stage.Destroy ();
			return 0;
		}
	}
}
