/*
 * Tests Interval with int, uint and string values. It checks reading, setting and cloning the
 * bounds, and computing a value between them. It checks validation against Actor's opacity
 * property spec, and computing through a managed ProgressFunc registered for strings. It also
 * checks a managed subclass whose overrides replace validation and computation, and that a
 * subclass may not use the values constructor. Raw GObject calls supply the param spec and set a
 * GType inside a GValue.
 */
namespace Clutter.Tests {
	using System;
	using System.Runtime.InteropServices;
	using NUnit.Framework;

	[TestFixture]
	public class IntervalTests {

		[DllImport("libgobject-2.0.so.0")]
		static extern IntPtr g_type_class_ref(IntPtr gtype);

		[DllImport("libgobject-2.0.so.0")]
		static extern IntPtr g_object_class_find_property(IntPtr klass, string name);

		[DllImport("libgobject-2.0.so.0")]
		static extern void g_value_set_gtype(ref GLib.Value value, IntPtr gtype);

		static IntPtr OpacitySpec ()
		{
			// Referencing Actor's class makes sure it exists, so its opacity property spec can be
			// found.
			return g_object_class_find_property (g_type_class_ref (Actor.GType.Val), "opacity");
		}

		static Interval NewInterval (int initial, int final)
		{
			// Both bounds are boxed as int GLib.Values, matching the interval's value type.
			return new Interval (GLib.GType.Int, new GLib.Value (initial), new GLib.Value (final));
		}

		[Test]
		public void ValuesReadBackAndClone ()
		{
			Interval interval = NewInterval (0, 100);
			Assert.AreEqual (GLib.GType.Int, interval.ValueType);
			// Peek hands back the stored bound directly, with no destination value to prepare.
			Assert.AreEqual (0, (int) interval.PeekInitialValue ().Val);
			Assert.AreEqual (100, (int) interval.PeekFinalValue ().Val);
			interval.SetInitialValue (new GLib.Value (10));
			interval.SetFinalValue (new GLib.Value (20));
			// The destination values are created with the int type before Get fills them.
			GLib.Value initial = new GLib.Value (GLib.GType.Int);
			GLib.Value final = new GLib.Value (GLib.GType.Int);
			interval.GetInitialValue (ref initial);
			interval.GetFinalValue (ref final);
			Assert.AreEqual (10, (int) initial.Val);
			Assert.AreEqual (20, (int) final.Val);
			// The clone is a new native object carrying the bounds set above, 10 and 20.
			Interval clone = interval.Clone ();
			Assert.AreNotEqual (interval.Handle, clone.Handle);
			Assert.AreEqual (20, (int) clone.PeekFinalValue ().Val);
		}

		[Test]
		public void ComputeValueGivesTheValueBetween ()
		{
			GLib.Value value = new GLib.Value (GLib.GType.Int);
			// Halfway between 0 and 100 gives 0 + 0.5 × 100 = 50.
			Assert.IsTrue (NewInterval (0, 100).ComputeValue (0.5, ref value));
			Assert.AreEqual (50, (int) value.Val);
		}

		[Test]
		public void ValidateChecksTheSpecRange ()
		{
			IntPtr opacity = OpacitySpec ();
			// Both intervals use uint bounds; 255 lies within the opacity spec's range and 300
			// does not, so only the second one fails.
			Interval inside = new Interval (GLib.GType.UInt, new GLib.Value (0u), new GLib.Value (255u));
			Interval outside = new Interval (GLib.GType.UInt, new GLib.Value (0u), new GLib.Value (300u));
			Assert.IsTrue (inside.Validate (opacity));
			Assert.IsFalse (outside.Validate (opacity));
		}

		[Test]
		public void RegisteredProgressFuncComputesAfterCollection ()
		{
			// Registered for the string type; the delegate joins both bounds and then the
			// progress.
			Interval.RegisterProgressFunc (GLib.GType.String, delegate (GLib.Value a, GLib.Value b, double progress, ref GLib.Value retval) {
				retval.Val = (string) a.Val + (string) b.Val + progress;
				return true;
			});
			// A forced collection before use checks that the binding keeps the delegate alive,
			// since native code holds only its function pointer.
			GC.Collect ();
			GC.WaitForPendingFinalizers ();
			Interval interval = new Interval (GLib.GType.String, new GLib.Value ("a"), new GLib.Value ("b"));
			GLib.Value value = new GLib.Value (GLib.GType.String);
			Assert.IsTrue (interval.ComputeValue (0.5, ref value));
			// "a" + "b" + 0.5 gives ab0.5.
			Assert.AreEqual ("ab0.5", (string) value.Val);
		}

		/// <summary>
		/// Managed subclass that overrides validation and computation.
		/// </summary>
		class Constant : Interval {
			public bool Validated;

			// A managed subclass names its value type at construction.
			public Constant () : base (IntPtr.Zero)
			{
				// A GValue of the GType type holding GType.Int, to be passed as the value-type
				// property.
				GLib.Value value_type = new GLib.Value (GLib.GType.FromName ("GType"));
				g_value_set_gtype (ref value_type, GLib.GType.Int.Val);
				// The base got IntPtr.Zero, so the native object is made only here, with
				// value-type set from the start.
				CreateNativeObject (new string[] {"value-type"}, new GLib.Value[] {value_type});
			}

			protected override bool OnValidate (IntPtr pspec)
			{
				// Records the call and rejects every spec.
				Validated = true;
				return false;
			}

			protected override bool OnComputeValue (double factor, ref GLib.Value value)
			{
				// Ignores factor and always yields 42.
				value.Val = 42;
				return true;
			}
		}

		[Test]
		public void SubclassOverridesAreCalled ()
		{
			Constant interval = new Constant ();
			// Validate reaches OnValidate, and its false comes back to the caller.
			Assert.IsFalse (interval.Validate (OpacitySpec ()));
			Assert.IsTrue (interval.Validated);
			GLib.Value value = new GLib.Value (GLib.GType.Int);
			// The 0.5 is ignored; the override's 42 comes back.
			Assert.IsTrue (interval.ComputeValue (0.5, ref value));
			Assert.AreEqual (42, (int) value.Val);
		}

		/// <summary>
		/// Calls the values constructor from a subclass, which the binding refuses.
		/// </summary>
		class Derived : Interval {
			public Derived () : base (GLib.GType.Int, new GLib.Value (0), new GLib.Value (1)) {}
		}

		[Test]
		public void ValuesConstructorRefusesSubclass ()
		{
			Assert.Throws<InvalidOperationException> (delegate { new Derived (); });
		}
	}
}
