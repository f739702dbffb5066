/*
 * Tests Model through ListModel and managed subclasses. Helpers build models with one int column
 * and read cells through native iterator calls. Rows flattens the visible rows into a
 * comma-separated string, so each step can be compared as text. The tests cover columns, adding,
 * changing and removing rows with their signals, filtering, sorting and resorting, and stopping
 * Foreach early. They also cover subclasses that declare their columns or override the model's
 * virtual methods and chain up.
 */
namespace Clutter.Tests {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using NUnit.Framework;
	using ClutterSharp;

	[TestFixture]
	public class ModelTests {

		/// <summary>
		/// Native reads, so cell values and row indexes do not rely on the binding under test.
		/// </summary>
		[DllImport("libclutter-1.0.so.0")]
		static extern void clutter_model_iter_get_value(IntPtr iter, uint column, ref GLib.Value value);

		[DllImport("libclutter-1.0.so.0")]
		static extern uint clutter_model_iter_get_row(IntPtr iter);

		// Reads column 0 of an iterator's row through Clutter.
		static int Cell (ModelIter iter)
		{
			// Passed empty; the native getter sets it to the value of column 0.
			GLib.Value value = new GLib.Value ();
			clutter_model_iter_get_value (iter.Handle, 0, ref value);
			return (int) value.Val;
		}

		static ListModel NewModel (params int[] rows)
		{
			// One int column named n, and each argument becomes a row in order, so NewModel (3, 1,
			// 2) holds 3, 1, 2.
			ListModel model = new ListModel (new GLib.GType[] {GLib.GType.Int}, new string[] {"n"});
			foreach (int row in rows)
				model.Appendv (1, new GLib.Value (row));
			return model;
		}

		// The cells of the rows that Foreach visits, in order.
		static string Rows (Model model)
		{
			List<string> rows = new List<string> ();
			// Returning true keeps the walk going over every visible row.
			model.Foreach (delegate (Model m, ModelIter iter) {
				rows.Add (Cell (iter).ToString ());
				return true;
			});
			// Joined with commas, so rows holding 5 and 3 give "5,3".
			return string.Join (",", rows.ToArray ());
		}

		[Test]
		public void ColumnsReadBack ()
		{
			// Column 1 is the second column, a string column named label.
			ListModel model = new ListModel (new GLib.GType[] {GLib.GType.Int, GLib.GType.String}, new string[] {"n", "label"});
			Assert.AreEqual (2, model.NColumns);
			Assert.AreEqual ("label", model.GetColumnName (1));
			Assert.AreEqual (GLib.GType.String, model.GetColumnType (1));
		}

		[Test]
		public void RowsAreAddedChangedAndRemoved ()
		{
			ListModel model = NewModel ();
			List<int> added = new List<int> (), changed = new List<int> ();
			uint removed = 99;
			model.RowAdded += delegate (object o, RowAddedArgs args) { added.Add (Cell (args.Iter)); };
			model.RowChanged += delegate (object o, RowChangedArgs args) { changed.Add (Cell (args.Iter)); };
			model.RowRemoved += delegate (object o, RowRemovedArgs args) { removed = clutter_model_iter_get_row (args.Iter.Handle); };
			// Trace: append 2 gives [2]; prepend 1 gives [1,2]; Insertv at row 2 gives [1,2,3];
			// InsertValue then sets row 0 to 5, giving [5,2,3].
			model.Appendv (1, new GLib.Value (2));
			model.Prependv (1, new GLib.Value (1));
			model.Insertv (2, 1, new GLib.Value (3));
			// InsertValue overwrites a cell of an existing row, so it raises RowChanged, not
			// RowAdded.
			model.InsertValue (0, 0, new GLib.Value (5));
			Assert.AreEqual ("5,2,3", Rows (model));
			// Removing row 1 drops the 2 and leaves [5,3].
			model.Remove (1);
			Assert.AreEqual ("5,3", Rows (model));
			Assert.AreEqual (2, model.NRows);
			Assert.AreEqual (5, Cell (model.FirstIter));
			Assert.AreEqual (3, Cell (model.LastIter));
			Assert.AreEqual (3, Cell (model.GetIterAtRow (1)));
			// RowAdded already sees each new row's value in place: 2, 1, 3.
			Assert.AreEqual (new int[] {2, 1, 3}, added.ToArray ());
			Assert.AreEqual (5, changed [changed.Count - 1]);
			// The removed row's iterator still reports its index, 1.
			Assert.AreEqual (1, removed);
		}

		[Test]
		public void FilterHidesRowsUntilCleared ()
		{
			ListModel model = NewModel (3, 1, 2);
			// Taken before the filter is set: the row holding 1, which the filter will hide.
			ModelIter hidden = model.GetIterAtRow (1);
			int filter_changed = 0;
			model.FilterChanged += delegate { filter_changed++; };
			// Hides every row whose cell is 1.
			model.Filter = delegate (Model m, ModelIter iter) { return Cell (iter) != 1; };
			Assert.AreEqual ("3,2", Rows (model));
			Assert.IsTrue (model.FilterSet);
			// FilterIter applies the filter to one iterator: false for the hidden row, true for
			// row 0, which holds 3.
			Assert.IsFalse (model.FilterIter (hidden));
			Assert.IsTrue (model.FilterIter (model.GetIterAtRow (0)));
			Assert.IsTrue (model.FilterRow (1));
			// Setting the filter raised FilterChanged once.
			Assert.AreEqual (1, filter_changed);
			// Null clears the filter, and all three rows show again in their first order.
			model.Filter = null;
			Assert.IsFalse (model.FilterSet);
			Assert.AreEqual ("3,1,2", Rows (model));
		}

		[Test]
		public void SortOrdersAndResortReapplies ()
		{
			ListModel model = NewModel (3, 1, 2);
			int sort_changed = 0;
			bool descending = false;
			model.SortChanged += delegate { sort_changed++; };
			// Sorts column 0 with a comparer that reads descending from the closure on every call.
			model.SetSort (0, delegate (Model m, GLib.Value a, GLib.Value b) {
				int order = (int) a.Val - (int) b.Val;
				return descending ? -order : order;
			});
			Assert.AreEqual ("1,2,3", Rows (model));
			Assert.AreEqual (0, model.SortingColumn);
			descending = true;
			// Resort reapplies the same comparer, which now sees descending as true, so the order
			// becomes 3,2,1.
			model.Resort ();
			Assert.AreEqual ("3,2,1", Rows (model));
			Assert.That (sort_changed, Is.GreaterThan (0));
		}

		[Test]
		public void ForeachStopsWhenFalse ()
		{
			ListModel model = NewModel (3, 1, 2);
			// Confirms that three rows exist before testing the early stop.
			Assert.AreEqual ("3,1,2", Rows (model));
			int visited = 0;
			// Returning false after the first row ends the walk, so there is exactly one visit.
			model.Foreach (delegate { visited++; return false; });
			Assert.AreEqual (1, visited);
		}

		/// <summary>
		/// Subclass of Model that declares one int column named count in its constructor.
		/// </summary>
		class NamedModel : Model {
			public NamedModel ()
			{
				SetTypes (1, GLib.GType.Int);
				Names = new string[] {"count"};
			}
		}

		[Test]
		public void SubclassDeclaresColumns ()
		{
			NamedModel model = new NamedModel ();
			Assert.AreEqual (1, model.NColumns);
			Assert.AreEqual ("count", model.GetColumnName (0));
			Assert.AreEqual (GLib.GType.Int, model.GetColumnType (0));
		}

		/// <summary>
		/// Overrides two virtual methods and chains up to the base for the real answer.
		/// </summary>
		class OverridingModel : NamedModel {
			public int NRowsCalls;

			protected override uint OnGetNRows ()
			{
				NRowsCalls++;
				// Counts the call, then lets the base supply the row count.
				return base.OnGetNRows ();
			}

			protected override string OnGetColumnName (uint column)
			{
				// Appends a mark to the name that the base returns.
				return base.OnGetColumnName (column) + "!";
			}
		}

		[Test]
		public void OverridesAreCalledAndChainUp ()
		{
			OverridingModel model = new OverridingModel ();
			// NRows goes through OnGetNRows exactly once: no rows, one call.
			Assert.AreEqual (0, model.NRows);
			Assert.AreEqual (1, model.NRowsCalls);
			// Twice: chaining up must leave the model's own name in place.
			Assert.AreEqual ("count!", model.GetColumnName (0));
			Assert.AreEqual ("count!", model.GetColumnName (0));
		}
	}
}
