/*
 * Tests how the stage manager tracks stages, and how key and leave events reach Stage handlers.
 * Send builds a native event of a given type number and delivers it to a stage. The handlers
 * record which Event subclass they receive, which checks the type switch in Event.New end to end.
 */
namespace Clutter.Tests {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using NUnit.Framework;

	[TestFixture]
	public class StageTests {

		[DllImport("libclutter-1.0.so.0")]
		static extern IntPtr clutter_event_new(int type);

		[DllImport("libclutter-1.0.so.0")]
		static extern void clutter_event_set_stage(IntPtr evnt, IntPtr stage);

		[DllImport("libclutter-1.0.so.0")]
		static extern bool clutter_actor_event(IntPtr actor, IntPtr evnt, bool capture);

		[DllImport("libclutter-1.0.so.0")]
		static extern void clutter_event_free(IntPtr evnt);

		static bool Holds (GLib.SList stages, Stage stage)
		{
			// Compares native handles rather than wrapper objects.
			foreach (object item in stages)
				if (((Stage) item).Handle == stage.Handle)
					return true;
			return false;
		}

		[Test]
		public void ManagerTracksStages ()
		{
			StageManager manager = StageManager.Default;
			IntPtr added = IntPtr.Zero, removed = IntPtr.Zero;
			// StageAdded fires while the stage is built, so added is already set on the next line.
			manager.StageAdded += delegate (object o, StageAddedArgs args) { added = args.Stage.Handle; };
			manager.StageRemoved += delegate (object o, StageRemovedArgs args) { removed = args.Stage.Handle; };
			Stage stage = new Stage ();
			Assert.AreEqual (stage.Handle, added);
			Assert.IsTrue (Holds (manager.ListStages (), stage));
			// The new stage appears in both ListStages and PeekStages.
			Assert.IsTrue (Holds (manager.PeekStages (), stage));
			// Clutter 1.26 ignores a new default stage (deprecated since 1.2): the getter still
			// gives Clutter's own, and this process has made none.
			manager.DefaultStage = stage;
			Assert.IsNull (manager.DefaultStage);
			// Destroy raises StageRemoved and drops the stage from the manager's list.
			stage.Destroy ();
			Assert.AreEqual (stage.Handle, removed);
			Assert.IsFalse (Holds (manager.PeekStages (), stage));
		}

		// Plays the user's part: hands the stage an event of Clutter's type number.
		static void Send (Stage stage, int type)
		{
			// Types 1 and 2 become KeyEvent and type 5 becomes CrossingEvent through Event.New.
			IntPtr evnt = clutter_event_new (type);
			clutter_event_set_stage (evnt, stage.Handle);
			// With capture false, the event is delivered in the bubble phase, where the stage's
			// event signals are raised. It is freed right after, because a handler may use it only
			// while the signal is emitted.
			clutter_actor_event (stage.Handle, evnt, false);
			clutter_event_free (evnt);
		}

		[Test]
		public void KeyAndLeaveEventsReachHandlers ()
		{
			Stage stage = new Stage ();
			stage.Show ();
			List<string> seen = new List<string> ();
			stage.KeyPressEvent += delegate (object o, KeyPressEventArgs args) { seen.Add ("press " + args.Event.GetType ().Name); };
			stage.KeyReleaseEvent += delegate (object o, KeyReleaseEventArgs args) { seen.Add ("release " + args.Event.GetType ().Name); };
			stage.LeaveEvent += delegate (object o, LeaveEventArgs args) { seen.Add ("leave " + args.Event.GetType ().Name); };
			Send (stage, 1);
			Send (stage, 2);
			Send (stage, 5);
			stage.Destroy ();
			// Both key types arrive as KeyEvent and the leave as CrossingEvent, in the order they
			// were sent.
			Assert.AreEqual (new string[] {"press KeyEvent", "release KeyEvent", "leave CrossingEvent"}, seen.ToArray ());
		}
	}
}
