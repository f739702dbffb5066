/*
 * Tests Behaviour and its depth and path subclasses against a real timeline. NewAlpha gives each
 * test a fresh 300 ms timeline wrapped in an Alpha, and Play runs that timeline to completion on
 * the main loop. The tests cover applying and removing actors, with their signals and order. They
 * also cover managed overrides of the behaviour's virtual methods, the depth behaviour ending on
 * its end bound, and path knots and a timeline marker being reached.
 */
namespace Clutter.Tests {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using NUnit.Framework;

	[TestFixture]
	public class BehaviourTests {

		[DllImport("libclutter-1.0.so.0")]
		static extern float clutter_actor_get_depth(IntPtr actor);

		// Runs the main loop while the timeline plays, and a little longer; the master clock
		// ticks for a shown stage.
		static void Play (Timeline timeline)
		{
			// Each play makes its own stage and destroys it once the loop returns, so no stage is
			// left behind.
			Stage stage = new Stage ();
			stage.Show ();
			timeline.Start ();
			// 600 ms is twice the 300 ms timeline from NewAlpha, so the timeline has finished
			// before Quit; returning false makes the timeout fire only once.
			GLib.Timeout.Add (600, delegate {
				Main.Quit ();
				return false;
			});
			Main.Run ();
			stage.Destroy ();
		}

		static Alpha NewAlpha (out Timeline timeline)
		{
			// The caller needs the timeline itself to start it through Play, so it is handed back
			// through the out parameter.
			timeline = new Timeline (300);
			return new Alpha (timeline, 1);
		}

		[Test]
		public void ActorsAreAppliedAndRemoved ()
		{
			Timeline timeline;
			Alpha alpha = NewAlpha (out timeline);
			// The bounds 0 to 10 play no part here; this test checks actor bookkeeping and signals
			// only.
			BehaviourDepth behaviour = new BehaviourDepth (alpha, 0, 10);
			Texture first = new Texture (), second = new Texture ();
			List<IntPtr> applied = new List<IntPtr> (), removed = new List<IntPtr> (), visited = new List<IntPtr> ();
			behaviour.Applied += delegate (object o, AppliedArgs args) { applied.Add (args.Actor.Handle); };
			behaviour.Removed += delegate (object o, RemovedArgs args) { removed.Add (args.Actor.Handle); };
			behaviour.Apply (first);
			behaviour.Apply (second);
			Assert.AreEqual (alpha.Handle, behaviour.Alpha.Handle);
			Assert.IsTrue (behaviour.IsApplied (second));
			Assert.AreEqual (2, behaviour.NActors);
			Assert.AreEqual (2, behaviour.Actors.Count);
			// Actors are kept in the order they were applied, so index 1 is the second one.
			Assert.AreEqual (second.Handle, behaviour.GetNthActor (1).Handle);
			behaviour.ActorsForeach (delegate (Behaviour b, Actor actor) { visited.Add (actor.Handle); });
			// ActorsForeach visits actors in apply order: first, then second.
			Assert.AreEqual (new IntPtr[] {first.Handle, second.Handle}, visited.ToArray ());
			behaviour.Remove (first);
			Assert.IsFalse (behaviour.IsApplied (first));
			// Only second is left, so RemoveAll raises Removed once more, for second.
			behaviour.RemoveAll ();
			Assert.AreEqual (0, behaviour.NActors);
			Assert.AreEqual (new IntPtr[] {first.Handle, second.Handle}, applied.ToArray ());
			// Removed fired first for the explicit Remove and then for RemoveAll.
			Assert.AreEqual (new IntPtr[] {first.Handle, second.Handle}, removed.ToArray ());
		}

		/// <summary>
		/// Managed subclass that records what the native behaviour dispatches to each virtual
		/// method.
		/// </summary>
		class RecordingBehaviour : Behaviour {
			public Actor AppliedActor, RemovedActor;
			public List<double> Alphas = new List<double> ();

			protected override void OnApplied (Actor actor)
			{
				AppliedActor = actor;
				// Chaining up lets Clutter record the actor; the NActors check below depends on
				// it.
				base.OnApplied (actor);
			}

			protected override void OnRemoved (Actor actor)
			{
				RemovedActor = actor;
				base.OnRemoved (actor);
			}

			/// <summary>
			/// Does not chain up; it only collects each alpha value as the timeline advances.
			/// </summary>
			protected override void OnAlphaNotify (double alpha_value)
			{
				Alphas.Add (alpha_value);
			}
		}

		[Test]
		public void SubclassOverridesAreCalled ()
		{
			Stage stage = new Stage ();
			// Made without an alpha; one is set only after the actor is applied.
			RecordingBehaviour behaviour = new RecordingBehaviour ();
			behaviour.Apply (stage);
			Assert.AreEqual (stage.Handle, behaviour.AppliedActor.Handle);
			// The base call reached Clutter, which counts the actor.
			Assert.AreEqual (1, behaviour.NActors);
			Timeline timeline;
			// Setting Alpha after Apply still starts the notifications once the timeline plays.
			behaviour.Alpha = NewAlpha (out timeline);
			Play (timeline);
			// More than one sample, and a last value above the first, show that the override ran
			// on the ticks as the alpha rose.
			Assert.That (behaviour.Alphas.Count, Is.GreaterThan (1));
			Assert.That (behaviour.Alphas [behaviour.Alphas.Count - 1], Is.GreaterThan (behaviour.Alphas [0]));
			behaviour.Remove (stage);
			Assert.AreEqual (stage.Handle, behaviour.RemovedActor.Handle);
			stage.Destroy ();
		}

		[Test]
		public void DepthMovesToTheEndBound ()
		{
			Timeline timeline;
			BehaviourDepth behaviour = new BehaviourDepth (NewAlpha (out timeline), 0, 10);
			// SetBounds replaces the constructor's 0 and 10.
			behaviour.SetBounds (-20, 40);
			int start, end;
			behaviour.GetBounds (out start, out end);
			Assert.AreEqual (-20, start);
			Assert.AreEqual (40, end);
			// Setting only the end leaves the start at -20.
			behaviour.DepthEnd = 50;
			Assert.AreEqual (-20, behaviour.DepthStart);
			Assert.AreEqual (50, behaviour.DepthEnd);
			Texture actor = new Texture ();
			behaviour.Apply (actor);
			Play (timeline);
			// After the full run the actor sits exactly on the end bound of 50; the depth is read
			// through a native call.
			Assert.AreEqual (50f, clutter_actor_get_depth (actor.Handle));
		}

		[Test]
		public void KnotsAndMarkersAreReached ()
		{
			Timeline timeline;
			Alpha alpha = NewAlpha (out timeline);
			// The path's three points give knots 0, 1 and 2.
			BehaviourPath behaviour = new BehaviourPath (alpha, new Path ("M 0 0 L 10 0 L 10 10"));
			behaviour.Apply (new Texture ());
			List<uint> knots = new List<uint> ();
			string marker = null;
			int msecs = -1;
			behaviour.KnotReached += delegate (object o, KnotReachedArgs args) { knots.Add (args.KnotNum); };
			// 150 ms is the midpoint of the 300 ms timeline.
			timeline.AddMarkerAtTime ("middle", 150);
			timeline.MarkerReached += delegate (object o, MarkerReachedArgs args) {
				marker = args.MarkerName;
				// FrameNum carries the marker's time in milliseconds here, as the check against
				// 150 shows.
				msecs = args.FrameNum;
			};
			Play (timeline);
			// Knot 0 is reached only where a frame falls on the very start.
			Assert.AreEqual (new uint[] {1, 2}, knots.FindAll (delegate (uint knot) { return knot > 0; }).ToArray ());
			Assert.AreEqual ("middle", marker);
			Assert.AreEqual (150, msecs);
		}
	}
}
