/*
 * Wraps a native Clutter model for managed code in two layers. The public methods and properties
 * each forward to one exported clutter_model_* function through P/Invoke, and they marshal
 * strings, GValues, iterators and callback delegates on the way. The other layer lets a managed
 * subclass replace the model's class slots. When a subclass overrides an On* method, the matching
 * Override* method writes a static delegate into the native class struct, which lies at the class
 * pointer plus class_offset. Native calls then enter through the *_cb methods, which find the
 * managed object and call its virtual On* method, and that method's default reaches the parent's
 * native slot through Internal*.
 */
namespace Clutter {
	using System;
	using System.Collections;
	using System.Runtime.InteropServices;
	using ClutterSharp;

	/// <summary>
	/// The native instance pointer is held by the GLib.Object base as Handle, and every P/Invoke
	/// and slot call below passes it as the first argument.
	/// </summary>
	public class Model : GLib.Object {
		/// <summary>
		/// Managed mirror of the model's part of the native class struct, which begins class_offset
		/// bytes after the class pointer. Marshal reads and writes it by field order, so the
		/// delegate fields must stay in this order or an override lands in the wrong native slot.
		/// </summary>
		private struct ClutterModelClass {
			
			public Model.GetNRowsNativeDelegate GetNRows;
			public Model.GetNColumnsNativeDelegate GetNColumns;
			public Model.GetColumnNameNativeDelegate GetColumnName;
			public Model.GetColumnTypeNativeDelegate GetColumnType;
			public Model.InsertRowNativeDelegate InsertRow;
			public Model.RemoveRowNativeDelegate RemoveRow;
			public Model.GetIterAtRowNativeDelegate GetIterAtRow;
			public Model.ResortNativeDelegate Resort;
			public Model.RowAddedNativeDelegate RowAdded;
			public Model.RowRemovedNativeDelegate RowRemoved;
			public Model.RowChangedNativeDelegate RowChanged;
			public Model.SortChangedNativeDelegate SortChanged;
			public Model.FilterChangedNativeDelegate FilterChanged;
			
			/// <summary>
			/// The eight pointer fields follow the thirteen slots. A read followed by a write-back
			/// therefore copies them through unchanged, and the marshalled size covers them.
			/// </summary>
			IntPtr ClutterModel1;
			IntPtr ClutterModel2;
			IntPtr ClutterModel3;
			IntPtr ClutterModel4;
			IntPtr ClutterModel5;
			IntPtr ClutterModel6;
			IntPtr ClutterModel7;
			IntPtr ClutterModel8;
		}

		/// <summary>
		/// Each add and remove looks the signal up by name on this instance and attaches or
		/// detaches the handler there; no managed list of handlers is kept in this class.
		/// </summary>
		[GLib.Signal("sort-changed")]
		public event System.EventHandler SortChanged {
			add {
				GLib.Signal sig = GLib.Signal.Lookup (this, "sort-changed");
				sig.AddDelegate (value);
			}
			remove {
				GLib.Signal sig = GLib.Signal.Lookup (this, "sort-changed");
				sig.RemoveDelegate (value);
			}
		}

		[GLib.Signal("filter-changed")]
		public event System.EventHandler FilterChanged {
			add {
				GLib.Signal sig = GLib.Signal.Lookup (this, "filter-changed");
				sig.AddDelegate (value);
			}
			remove {
				GLib.Signal sig = GLib.Signal.Lookup (this, "filter-changed");
				sig.RemoveDelegate (value);
			}
		}

		/// <summary>
		/// The row signals pass their args type to Lookup, so handlers receive RowChangedArgs,
		/// RowRemovedArgs or RowAddedArgs rather than plain EventArgs.
		/// </summary>
		[GLib.Signal("row-changed")]
		public event RowChangedHandler RowChanged {
			add {
				GLib.Signal sig = GLib.Signal.Lookup (this, "row-changed", typeof (RowChangedArgs));
				sig.AddDelegate (value);
			}
			remove {
				GLib.Signal sig = GLib.Signal.Lookup (this, "row-changed", typeof (RowChangedArgs));
				sig.RemoveDelegate (value);
			}
		}

		[GLib.Signal("row-removed")]
		public event RowRemovedHandler RowRemoved {
			add {
				GLib.Signal sig = GLib.Signal.Lookup (this, "row-removed", typeof (RowRemovedArgs));
				sig.AddDelegate (value);
			}
			remove {
				GLib.Signal sig = GLib.Signal.Lookup (this, "row-removed", typeof (RowRemovedArgs));
				sig.RemoveDelegate (value);
			}
		}

		[GLib.Signal("row-added")]
		public event RowAddedHandler RowAdded {
			add {
				GLib.Signal sig = GLib.Signal.Lookup (this, "row-added", typeof (RowAddedArgs));
				sig.AddDelegate (value);
			}
			remove {
				GLib.Signal sig = GLib.Signal.Lookup (this, "row-added", typeof (RowAddedArgs));
				sig.RemoveDelegate (value);
			}
		}

		/// <summary>
		/// The delegate is kept in a static field so that the one whose function pointer is written
		/// into native class memory stays reachable and is not collected. It is created on first
		/// use and shared by every subclass that overrides this slot; the other *_cb_delegate
		/// fields follow the same rule.
		/// </summary>
		static FilterChangedNativeDelegate FilterChanged_cb_delegate;
		static FilterChangedNativeDelegate FilterChangedVMCallback {
			get {
				if (FilterChanged_cb_delegate == null)
					FilterChanged_cb_delegate = new FilterChangedNativeDelegate (FilterChanged_cb);
				return FilterChanged_cb_delegate;
			}
		}

		/// <summary>
		/// Named as ConnectionMethod in the DefaultSignalHandler attribute on OnFilterChanged, so
		/// it is called with the GType of a subclass that overrides that method.
		/// </summary>
		static void OverrideFilterChanged (GLib.GType gtype)
		{
			OverrideFilterChangedSlot (gtype, FilterChangedVMCallback);
		}

		static void OverrideFilterChangedSlot (GLib.GType gtype, FilterChangedNativeDelegate callback)
		{
			// Reads without the cache so the struct reflects class memory as it is now; only one
			// slot changes before the whole struct is written back.
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.FilterChanged = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		/// <summary>
		/// Entry point from native code: inst is the native instance, and GetObject maps it to its
		/// managed wrapper so the virtual call reaches the subclass override.
		/// </summary>
		static void FilterChanged_cb (IntPtr inst)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				obj.OnFilterChanged ();
			} catch (Exception e) {
				// A void slot has no result that could fail, so the exception is reported with the
				// flag false and then swallowed instead of crossing back into native code.
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideFilterChanged")]
		protected virtual void OnFilterChanged ()
		{
			InternalFilterChanged ();
		}

		private void InternalFilterChanged ()
		{
			// Takes the slot from the cached class struct of the type that GetThresholdType
			// returns, not from this object's own class. Once overridden, this object's own slot
			// points at FilterChanged_cb, so calling it would loop back into OnFilterChanged.
			FilterChangedNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).FilterChanged;
			// A null slot means that class has no implementation, so the default does nothing.
			if (unmanaged == null) return;

			unmanaged (this.Handle);
		}

		static GetColumnNameNativeDelegate GetColumnName_cb_delegate;
		static GetColumnNameNativeDelegate GetColumnNameVMCallback {
			get {
				if (GetColumnName_cb_delegate == null)
					GetColumnName_cb_delegate = new GetColumnNameNativeDelegate (GetColumnName_cb);
				return GetColumnName_cb_delegate;
			}
		}

		static void OverrideGetColumnName (GLib.GType gtype)
		{
			OverrideGetColumnNameSlot (gtype, GetColumnNameVMCallback);
		}

		static void OverrideGetColumnNameSlot (GLib.GType gtype, GetColumnNameNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.GetColumnName = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		/// <summary>
		/// The managed name is handed to native code as a g_strdup copy, so the caller receives
		/// GLib-allocated memory rather than a pointer into managed data.
		/// </summary>
		static IntPtr GetColumnName_cb (IntPtr inst, uint column)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				string __ret = obj.OnGetColumnName (column);
				return GLib.Marshaller.StringToPtrGStrdup (__ret);
			} catch (Exception e) {
				// For slots that return a value, the exception is reported with the flag true and
				// then rethrown, since no value exists to return in its place.
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideGetColumnName")]
		protected virtual string OnGetColumnName (uint column)
		{
			return InternalGetColumnName (column);
		}

		private string InternalGetColumnName (uint column)
		{
			GetColumnNameNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).GetColumnName;
			// With no parent slot the default name is null, which the Utf8PtrToString path below
			// never sees.
			if (unmanaged == null) return null;

			IntPtr __result = unmanaged (this.Handle, column);
			// Copies without freeing: the get_column_name slot returns a string the model owns.
			return GLib.Marshaller.Utf8PtrToString(__result);
		}

		static GetColumnTypeNativeDelegate GetColumnType_cb_delegate;
		static GetColumnTypeNativeDelegate GetColumnTypeVMCallback {
			get {
				if (GetColumnType_cb_delegate == null)
					GetColumnType_cb_delegate = new GetColumnTypeNativeDelegate (GetColumnType_cb);
				return GetColumnType_cb_delegate;
			}
		}

		static void OverrideGetColumnType (GLib.GType gtype)
		{
			OverrideGetColumnTypeSlot (gtype, GetColumnTypeVMCallback);
		}

		static void OverrideGetColumnTypeSlot (GLib.GType gtype, GetColumnTypeNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.GetColumnType = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		/// <summary>
		/// A GType crosses the native boundary as its raw IntPtr, so the override's result is
		/// unwrapped with Val here and rewrapped with new GLib.GType in InternalGetColumnType.
		/// </summary>
		static IntPtr GetColumnType_cb (IntPtr inst, uint column)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				GLib.GType __ret = obj.OnGetColumnType (column);
				return __ret.Val;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideGetColumnType")]
		protected virtual GLib.GType OnGetColumnType (uint column)
		{
			return InternalGetColumnType (column);
		}

		private GLib.GType InternalGetColumnType (uint column)
		{
			GetColumnTypeNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).GetColumnType;
			// GType.None is the result when the class has no column-type slot.
			if (unmanaged == null) return GLib.GType.None;

			IntPtr __result = unmanaged (this.Handle, column);
			return new GLib.GType(__result);
		}

		static GetNColumnsNativeDelegate GetNColumns_cb_delegate;
		static GetNColumnsNativeDelegate GetNColumnsVMCallback {
			get {
				if (GetNColumns_cb_delegate == null)
					GetNColumns_cb_delegate = new GetNColumnsNativeDelegate (GetNColumns_cb);
				return GetNColumns_cb_delegate;
			}
		}

		static void OverrideGetNColumns (GLib.GType gtype)
		{
			OverrideGetNColumnsSlot (gtype, GetNColumnsVMCallback);
		}

		static void OverrideGetNColumnsSlot (GLib.GType gtype, GetNColumnsNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.GetNColumns = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		/// <summary>
		/// The count is passed through unchanged; OnGetNRows follows the same path for rows.
		/// </summary>
		static uint GetNColumns_cb (IntPtr inst)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				uint __ret = obj.OnGetNColumns ();
				return __ret;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideGetNColumns")]
		protected virtual uint OnGetNColumns ()
		{
			return InternalGetNColumns ();
		}

		private uint InternalGetNColumns ()
		{
			GetNColumnsNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).GetNColumns;
			// Zero columns when the class has no slot; InternalGetNRows likewise returns zero
			// rows.
			if (unmanaged == null) return 0;

			uint __result = unmanaged (this.Handle);
			return __result;
		}

		static GetNRowsNativeDelegate GetNRows_cb_delegate;
		static GetNRowsNativeDelegate GetNRowsVMCallback {
			get {
				if (GetNRows_cb_delegate == null)
					GetNRows_cb_delegate = new GetNRowsNativeDelegate (GetNRows_cb);
				return GetNRows_cb_delegate;
			}
		}

		static void OverrideGetNRows (GLib.GType gtype)
		{
			OverrideGetNRowsSlot (gtype, GetNRowsVMCallback);
		}

		static void OverrideGetNRowsSlot (GLib.GType gtype, GetNRowsNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.GetNRows = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		static uint GetNRows_cb (IntPtr inst)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				uint __ret = obj.OnGetNRows ();
				return __ret;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideGetNRows")]
		protected virtual uint OnGetNRows ()
		{
			return InternalGetNRows ();
		}

		private uint InternalGetNRows ()
		{
			GetNRowsNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).GetNRows;
			if (unmanaged == null) return 0;

			uint __result = unmanaged (this.Handle);
			return __result;
		}

		static InsertRowNativeDelegate InsertRow_cb_delegate;
		static InsertRowNativeDelegate InsertRowVMCallback {
			get {
				if (InsertRow_cb_delegate == null)
					InsertRow_cb_delegate = new InsertRowNativeDelegate (InsertRow_cb);
				return InsertRow_cb_delegate;
			}
		}

		static void OverrideInsertRow (GLib.GType gtype)
		{
			OverrideInsertRowSlot (gtype, InsertRowVMCallback);
		}

		static void OverrideInsertRowSlot (GLib.GType gtype, InsertRowNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.InsertRow = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		/// <summary>
		/// index_ is signed here, unlike the unsigned row arguments of RemoveRow and GetIterAtRow,
		/// matching InsertRowNativeDelegate.
		/// </summary>
		static IntPtr InsertRow_cb (IntPtr inst, int index_)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				ModelIter __ret = obj.OnInsertRow (index_);
				// A null iterator from the override reaches native code as a null pointer.
				return __ret == null ? IntPtr.Zero : __ret.Handle;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideInsertRow")]
		protected virtual ModelIter OnInsertRow (int index_)
		{
			return InternalInsertRow (index_);
		}

		private ModelIter InternalInsertRow (int index_)
		{
			InsertRowNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).InsertRow;
			if (unmanaged == null) return null;

			IntPtr __result = unmanaged (this.Handle, index_);
			// The returned pointer is mapped to a managed wrapper, and the as cast yields null
			// when it does not map to a ModelIter.
			return GLib.Object.GetObject (__result) as ModelIter;
		}

		static RemoveRowNativeDelegate RemoveRow_cb_delegate;
		static RemoveRowNativeDelegate RemoveRowVMCallback {
			get {
				if (RemoveRow_cb_delegate == null)
					RemoveRow_cb_delegate = new RemoveRowNativeDelegate (RemoveRow_cb);
				return RemoveRow_cb_delegate;
			}
		}

		static void OverrideRemoveRow (GLib.GType gtype)
		{
			OverrideRemoveRowSlot (gtype, RemoveRowVMCallback);
		}

		static void OverrideRemoveRowSlot (GLib.GType gtype, RemoveRowNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.RemoveRow = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		/// <summary>
		/// Void slot, so failures are reported with the flag false and swallowed, as in
		/// FilterChanged_cb.
		/// </summary>
		static void RemoveRow_cb (IntPtr inst, uint row)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				obj.OnRemoveRow (row);
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideRemoveRow")]
		protected virtual void OnRemoveRow (uint row)
		{
			InternalRemoveRow (row);
		}

		private void InternalRemoveRow (uint row)
		{
			RemoveRowNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).RemoveRow;
			if (unmanaged == null) return;

			unmanaged (this.Handle, row);
		}

		static GetIterAtRowNativeDelegate GetIterAtRow_cb_delegate;
		static GetIterAtRowNativeDelegate GetIterAtRowVMCallback {
			get {
				if (GetIterAtRow_cb_delegate == null)
					GetIterAtRow_cb_delegate = new GetIterAtRowNativeDelegate (GetIterAtRow_cb);
				return GetIterAtRow_cb_delegate;
			}
		}

		static void OverrideGetIterAtRow (GLib.GType gtype)
		{
			OverrideGetIterAtRowSlot (gtype, GetIterAtRowVMCallback);
		}

		static void OverrideGetIterAtRowSlot (GLib.GType gtype, GetIterAtRowNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.GetIterAtRow = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		static IntPtr GetIterAtRow_cb (IntPtr inst, uint row)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				ModelIter __ret = obj.OnGetIterAtRow (row);
				// Same null-to-IntPtr.Zero rule as InsertRow_cb; an exception here is
				// fatal-flagged and rethrown.
				return __ret == null ? IntPtr.Zero : __ret.Handle;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideGetIterAtRow")]
		protected virtual ModelIter OnGetIterAtRow (uint row)
		{
			return InternalGetIterAtRow (row);
		}

		private ModelIter InternalGetIterAtRow (uint row)
		{
			GetIterAtRowNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).GetIterAtRow;
			if (unmanaged == null) return null;

			IntPtr __result = unmanaged (this.Handle, row);
			return GLib.Object.GetObject (__result) as ModelIter;
		}

		static ResortNativeDelegate Resort_cb_delegate;
		static ResortNativeDelegate ResortVMCallback {
			get {
				if (Resort_cb_delegate == null)
					Resort_cb_delegate = new ResortNativeDelegate (Resort_cb);
				return Resort_cb_delegate;
			}
		}

		static void OverrideResort (GLib.GType gtype)
		{
			OverrideResortSlot (gtype, ResortVMCallback);
		}

		static void OverrideResortSlot (GLib.GType gtype, ResortNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.Resort = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		/// <summary>
		/// The native sort function and its data pointer are wrapped together in a
		/// ModelSortFuncInvoker, whose Handler gives the override an ordinary managed
		/// ModelSortFunc.
		/// </summary>
		static void Resort_cb (IntPtr inst, ModelSortFuncNative func, IntPtr data)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				ModelSortFuncInvoker __func = new ModelSortFuncInvoker (func, data);
				obj.OnResort (__func.Handler);
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideResort")]
		protected virtual void OnResort (ModelSortFunc func)
		{
			InternalResort (func);
		}

		private void InternalResort (ModelSortFunc func)
		{
			ResortNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).Resort;
			if (unmanaged == null) return;

			// The reverse direction: the managed function is wrapped to get a native delegate.
			// Data is IntPtr.Zero and no GCHandle is allocated, unlike in SetSort.
			ModelSortFuncWrapper __func = new ModelSortFuncWrapper (func);
			unmanaged (this.Handle, __func.NativeDelegate, IntPtr.Zero);
		}

		static RowAddedNativeDelegate RowAdded_cb_delegate;
		static RowAddedNativeDelegate RowAddedVMCallback {
			get {
				if (RowAdded_cb_delegate == null)
					RowAdded_cb_delegate = new RowAddedNativeDelegate (RowAdded_cb);
				return RowAdded_cb_delegate;
			}
		}

		static void OverrideRowAdded (GLib.GType gtype)
		{
			OverrideRowAddedSlot (gtype, RowAddedVMCallback);
		}

		static void OverrideRowAddedSlot (GLib.GType gtype, RowAddedNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.RowAdded = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		static void RowAdded_cb (IntPtr inst, IntPtr iter)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				// The iter pointer becomes a managed ModelIter, or null when it does not map to
				// one; the two other row callbacks do the same.
				obj.OnRowAdded (GLib.Object.GetObject(iter) as Clutter.ModelIter);
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideRowAdded")]
		protected virtual void OnRowAdded (Clutter.ModelIter iter)
		{
			InternalRowAdded (iter);
		}

		private void InternalRowAdded (Clutter.ModelIter iter)
		{
			RowAddedNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).RowAdded;
			if (unmanaged == null) return;

			// A null iter is passed down as a null pointer.
			unmanaged (this.Handle, iter == null ? IntPtr.Zero : iter.Handle);
		}

		static RowChangedNativeDelegate RowChanged_cb_delegate;
		static RowChangedNativeDelegate RowChangedVMCallback {
			get {
				if (RowChanged_cb_delegate == null)
					RowChanged_cb_delegate = new RowChangedNativeDelegate (RowChanged_cb);
				return RowChanged_cb_delegate;
			}
		}

		static void OverrideRowChanged (GLib.GType gtype)
		{
			OverrideRowChangedSlot (gtype, RowChangedVMCallback);
		}

		static void OverrideRowChangedSlot (GLib.GType gtype, RowChangedNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.RowChanged = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		static void RowChanged_cb (IntPtr inst, IntPtr iter)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				obj.OnRowChanged (GLib.Object.GetObject(iter) as Clutter.ModelIter);
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideRowChanged")]
		protected virtual void OnRowChanged (Clutter.ModelIter iter)
		{
			InternalRowChanged (iter);
		}

		private void InternalRowChanged (Clutter.ModelIter iter)
		{
			RowChangedNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).RowChanged;
			if (unmanaged == null) return;

			unmanaged (this.Handle, iter == null ? IntPtr.Zero : iter.Handle);
		}

		static RowRemovedNativeDelegate RowRemoved_cb_delegate;
		static RowRemovedNativeDelegate RowRemovedVMCallback {
			get {
				if (RowRemoved_cb_delegate == null)
					RowRemoved_cb_delegate = new RowRemovedNativeDelegate (RowRemoved_cb);
				return RowRemoved_cb_delegate;
			}
		}

		static void OverrideRowRemoved (GLib.GType gtype)
		{
			OverrideRowRemovedSlot (gtype, RowRemovedVMCallback);
		}

		static void OverrideRowRemovedSlot (GLib.GType gtype, RowRemovedNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.RowRemoved = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		static void RowRemoved_cb (IntPtr inst, IntPtr iter)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				obj.OnRowRemoved (GLib.Object.GetObject(iter) as Clutter.ModelIter);
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideRowRemoved")]
		protected virtual void OnRowRemoved (Clutter.ModelIter iter)
		{
			InternalRowRemoved (iter);
		}

		private void InternalRowRemoved (Clutter.ModelIter iter)
		{
			RowRemovedNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).RowRemoved;
			if (unmanaged == null) return;

			unmanaged (this.Handle, iter == null ? IntPtr.Zero : iter.Handle);
		}

		static SortChangedNativeDelegate SortChanged_cb_delegate;
		static SortChangedNativeDelegate SortChangedVMCallback {
			get {
				if (SortChanged_cb_delegate == null)
					SortChanged_cb_delegate = new SortChangedNativeDelegate (SortChanged_cb);
				return SortChanged_cb_delegate;
			}
		}

		static void OverrideSortChanged (GLib.GType gtype)
		{
			OverrideSortChangedSlot (gtype, SortChangedVMCallback);
		}

		static void OverrideSortChangedSlot (GLib.GType gtype, SortChangedNativeDelegate callback)
		{
			ClutterModelClass class_iface = GetClassStruct(gtype, false);
			class_iface.SortChanged = callback;
			OverrideClassStruct(gtype, class_iface);
		}

		static void SortChanged_cb (IntPtr inst)
		{
			try {
				Model obj = GLib.Object.GetObject (inst, false) as Model;
				obj.OnSortChanged ();
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Model), ConnectionMethod="OverrideSortChanged")]
		protected virtual void OnSortChanged ()
		{
			InternalSortChanged ();
		}

		private void InternalSortChanged ()
		{
			SortChangedNativeDelegate unmanaged = GetClassStruct(GTypeExtensions.GetThresholdType(this.LookupGType()), true).SortChanged;
			if (unmanaged == null) return;

			unmanaged (this.Handle);
		}

		/// <summary>
		/// Cache of class structs keyed by GType. It is created on first read and filled only by
		/// reads with use_cache true, which are the Internal* lookups.
		/// </summary>
		private static Hashtable class_structs;

		/// <summary>
		/// Size in bytes of the GObject class struct. The model's slots begin right after it, so
		/// every class pointer is advanced by this amount before marshalling.
		/// </summary>
		private static uint class_offset = GTypeExtensions.GetClassSize ((GLib.GType) typeof (GLib.Object));

		/// <summary>
		/// Native signatures of the class slots, in the same order as the struct's fields;
		/// CDeclCallback marks them for the cdecl calling convention.
		/// </summary>
		[GLib.CDeclCallback]
		private delegate void FilterChangedNativeDelegate (IntPtr inst);
		[GLib.CDeclCallback]
		private delegate IntPtr GetColumnNameNativeDelegate (IntPtr inst, uint column);
		[GLib.CDeclCallback]
		private delegate IntPtr GetColumnTypeNativeDelegate (IntPtr inst, uint column);
		[GLib.CDeclCallback]
		private delegate uint GetNColumnsNativeDelegate (IntPtr inst);
		[GLib.CDeclCallback]
		private delegate uint GetNRowsNativeDelegate (IntPtr inst);
		[GLib.CDeclCallback]
		private delegate IntPtr InsertRowNativeDelegate (IntPtr inst, int index_);
		[GLib.CDeclCallback]
		private delegate void RemoveRowNativeDelegate (IntPtr inst, uint row);
		[GLib.CDeclCallback]
		private delegate IntPtr GetIterAtRowNativeDelegate (IntPtr inst, uint row);
		[GLib.CDeclCallback]
		private delegate void ResortNativeDelegate (IntPtr inst, ClutterSharp.ModelSortFuncNative func, IntPtr data);
		[GLib.CDeclCallback]
		private delegate void RowAddedNativeDelegate (IntPtr inst, IntPtr iter);
		[GLib.CDeclCallback]
		private delegate void RowRemovedNativeDelegate (IntPtr inst, IntPtr iter);
		[GLib.CDeclCallback]
		private delegate void RowChangedNativeDelegate (IntPtr inst, IntPtr iter);
		[GLib.CDeclCallback]
		private delegate void SortChangedNativeDelegate (IntPtr inst);

		/// <summary>
		/// Returns a copy of the class struct for gtype. With use_cache, the copy stored on the
		/// first read is returned on every later call; without it, native memory is read each time
		/// and nothing is stored.
		/// </summary>
		private static ClutterModelClass GetClassStruct (GLib.GType gtype, bool use_cache)
		{
			if (class_structs == null)
				class_structs = new Hashtable ();
	
			if (use_cache && class_structs.Contains (gtype))
				return (ClutterModelClass) class_structs [gtype];
	
			// Worked example: if GetClassPtr returned 4096 and class_offset were 136, the struct
			// would be read from address 4232. Doing the sum with ToInt64 keeps it correct for
			// 64-bit pointers.
			IntPtr klass = new IntPtr (GTypeExtensions.GetClassPtr (gtype).ToInt64 () + class_offset);
			ClutterModelClass class_struct = (ClutterModelClass) Marshal.PtrToStructure (klass, typeof (ClutterModelClass));
			// Add would throw on a duplicate key, but the Contains check above returns early
			// whenever the key is present and use_cache is set.
			if (use_cache)
				class_structs.Add (gtype, class_struct);
			return class_struct;
		}
	
		private static void OverrideClassStruct (GLib.GType gtype, ClutterModelClass class_struct)
		{
			IntPtr klass = new IntPtr (GTypeExtensions.GetClassPtr (gtype).ToInt64 () + class_offset);
			// With fDeleteOld false, the old contents are overwritten without anything they
			// referred to being freed first.
			Marshal.StructureToPtr (class_struct, klass, false);
		}
		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern bool clutter_model_filter_row(IntPtr raw, uint row);

		public bool FilterRow(uint row) 
		{
			// The native boolean is returned as is; FilterIter does the same for an iterator
			// instead of a row index.
			bool raw_ret = clutter_model_filter_row(Handle, row);
			bool ret = raw_ret;
			return ret;
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_model_get_column_type(IntPtr raw, uint column);

		public GLib.GType GetColumnType(uint column) 
		{
			// The raw IntPtr from native code is rewrapped as a GType, the reverse of
			// GetColumnType_cb.
			IntPtr raw_ret = clutter_model_get_column_type(Handle, column);
			GLib.GType ret = new GLib.GType(raw_ret);
			return ret;
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern int clutter_model_get_sorting_column(IntPtr raw);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_set_sorting_column(IntPtr raw, int column);

		/// <summary>
		/// The getter and setter each make one native call; nothing is cached on the managed side.
		/// </summary>
		public int SortingColumn { 
			get {
				int raw_ret = clutter_model_get_sorting_column(Handle);
				int ret = raw_ret;
				return ret;
			}
			set {
				clutter_model_set_sorting_column(Handle, value);
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern uint clutter_model_get_n_rows(IntPtr raw);

		public uint NRows { 
			get {
				uint raw_ret = clutter_model_get_n_rows(Handle);
				uint ret = raw_ret;
				return ret;
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_model_get_column_name(IntPtr raw, uint column);

		public string GetColumnName(uint column) 
		{
			IntPtr raw_ret = clutter_model_get_column_name(Handle, column);
			// Utf8PtrToString copies without freeing, as the override path does, because the
			// public getter's string stays owned by the model.
			string ret = GLib.Marshaller.Utf8PtrToString (raw_ret);
			return ret;
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_set_types(IntPtr raw, uint n_columns, IntPtr[] types);

		public void SetTypes(uint n_columns, GLib.GType types) 
		{
			clutter_model_set_types(Handle, n_columns, new IntPtr[] {types.Val});
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_prependv(IntPtr raw, uint n_columns, out uint columns, IntPtr values);

		public uint Prependv(uint n_columns, GLib.Value values) 
		{
			uint columns;
			// The GValue is copied into unmanaged memory from StructureToPtrAlloc for the call,
			// read back into the local parameter afterwards, and then released with FreeHGlobal.
			IntPtr native_values = GLib.Marshaller.StructureToPtrAlloc (values);
			clutter_model_prependv(Handle, n_columns, out columns, native_values);
			values = (GLib.Value) Marshal.PtrToStructure (native_values, typeof(GLib.Value));
			Marshal.FreeHGlobal (native_values);
			// columns holds whatever the native function wrote to its out parameter.
			return columns;
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_set_filter(IntPtr raw, ClutterSharp.ModelFilterFuncNative func, IntPtr user_data, GLib.DestroyNotify notify);

		public ClutterSharp.ModelFilterFunc Filter { 
			set {
				// A wrapper is built even for null, so there is always a NativeDelegate to pass
				// down.
				ModelFilterFuncWrapper value_wrapper = new ModelFilterFuncWrapper (value);
				IntPtr value_data;
				GLib.DestroyNotify value_notify;
				// With a null filter, no handle and no destroy notify are set up, and the user
				// data is a null pointer.
				if (value == null) {
					value_data = IntPtr.Zero;
					value_notify = null;
				} else {
					// A non-null filter pins its wrapper with a GCHandle passed as user data. The
					// native side later hands that data to DestroyHelper.NotifyHandler when it
					// drops the filter.
					value_data = (IntPtr) GCHandle.Alloc (value_wrapper);
					value_notify = GLib.DestroyHelper.NotifyHandler;
				}
				clutter_model_set_filter(Handle, value_wrapper.NativeDelegate, value_data, value_notify);
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_set_sort(IntPtr raw, uint column, ClutterSharp.ModelSortFuncNative func, IntPtr user_data, GLib.DestroyNotify notify);

		public void SetSort(uint column, ClutterSharp.ModelSortFunc func) 
		{
			// Follows the same pinning scheme as the Filter setter, with the sort column passed
			// alongside the function.
			ModelSortFuncWrapper func_wrapper = new ModelSortFuncWrapper (func);
			IntPtr func_data;
			GLib.DestroyNotify func_notify;
			if (func == null) {
				func_data = IntPtr.Zero;
				func_notify = null;
			} else {
				func_data = (IntPtr) GCHandle.Alloc (func_wrapper);
				func_notify = GLib.DestroyHelper.NotifyHandler;
			}
			clutter_model_set_sort(Handle, column, func_wrapper.NativeDelegate, func_data, func_notify);
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern uint clutter_model_get_n_columns(IntPtr raw);

		public uint NColumns { 
			get {
				uint raw_ret = clutter_model_get_n_columns(Handle);
				uint ret = raw_ret;
				return ret;
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_remove(IntPtr raw, uint row);

		public void Remove(uint row) 
		{
			clutter_model_remove(Handle, row);
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_set_names(IntPtr raw, uint n_columns, IntPtr[] names);

		public string[] Names { 
			set {
				// A null array becomes zero names: an empty pointer array, a count of 0, and a
				// second loop that never runs.
				int cnt_names = value == null ? 0 : value.Length;
				IntPtr[] arr_names = new IntPtr [cnt_names];
				for (int i = 0; i < cnt_names; i++)
					arr_names [i] = GLib.Marshaller.StringToPtrGStrdup (value[i]);
				clutter_model_set_names(Handle, value == null ? 0 : (uint) value.Length, arr_names);
				// After the call, each duplicate is read back into the caller's array and freed,
				// so no string allocated here outlives the setter.
				for (int i = 0; i < arr_names.Length; i++) {
					value[i] = GLib.Marshaller.Utf8PtrToString (arr_names [i]);
					GLib.Marshaller.Free (arr_names [i]);
				}
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_model_get_iter_at_row(IntPtr raw, uint row);

		public Clutter.ModelIter GetIterAtRow(uint row) 
		{
			IntPtr raw_ret = clutter_model_get_iter_at_row(Handle, row);
			// The as cast yields null when the pointer does not map to a ModelIter; LastIter and
			// FirstIter behave the same way.
			Clutter.ModelIter ret = GLib.Object.GetObject(raw_ret) as Clutter.ModelIter;
			return ret;
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_model_get_last_iter(IntPtr raw);

		public Clutter.ModelIter LastIter { 
			get {
				IntPtr raw_ret = clutter_model_get_last_iter(Handle);
				Clutter.ModelIter ret = GLib.Object.GetObject(raw_ret) as Clutter.ModelIter;
				return ret;
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_insert_value(IntPtr raw, uint row, uint column, IntPtr value);

		public void InsertValue(uint row, uint column, GLib.Value value) 
		{
			// Same copy-in, read-back and free sequence as Prependv, with row and column passed to
			// say where the value goes.
			IntPtr native_value = GLib.Marshaller.StructureToPtrAlloc (value);
			clutter_model_insert_value(Handle, row, column, native_value);
			value = (GLib.Value) Marshal.PtrToStructure (native_value, typeof(GLib.Value));
			Marshal.FreeHGlobal (native_value);
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern bool clutter_model_get_filter_set(IntPtr raw);

		public bool FilterSet { 
			get {
				bool raw_ret = clutter_model_get_filter_set(Handle);
				bool ret = raw_ret;
				return ret;
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_model_get_first_iter(IntPtr raw);

		public Clutter.ModelIter FirstIter { 
			get {
				IntPtr raw_ret = clutter_model_get_first_iter(Handle);
				Clutter.ModelIter ret = GLib.Object.GetObject(raw_ret) as Clutter.ModelIter;
				return ret;
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_resort(IntPtr raw);

		public void Resort() 
		{
			clutter_model_resort(Handle);
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_appendv(IntPtr raw, uint n_columns, out uint columns, IntPtr values);

		/// <summary>
		/// Same marshalling as Prependv; only the native function differs.
		/// </summary>
		public uint Appendv(uint n_columns, GLib.Value values) 
		{
			uint columns;
			IntPtr native_values = GLib.Marshaller.StructureToPtrAlloc (values);
			clutter_model_appendv(Handle, n_columns, out columns, native_values);
			values = (GLib.Value) Marshal.PtrToStructure (native_values, typeof(GLib.Value));
			Marshal.FreeHGlobal (native_values);
			return columns;
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_foreach(IntPtr raw, ClutterSharp.ModelForeachFuncNative func, IntPtr data);

		public void Foreach(ClutterSharp.ModelForeachFunc func) 
		{
			// Data is IntPtr.Zero and no GCHandle or destroy notify is set up, unlike Filter and
			// SetSort, so nothing is kept alive on the managed side past this call.
			ModelForeachFuncWrapper func_wrapper = new ModelForeachFuncWrapper (func);
			clutter_model_foreach(Handle, func_wrapper.NativeDelegate, IntPtr.Zero);
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern bool clutter_model_filter_iter(IntPtr raw, IntPtr iter);

		public bool FilterIter(Clutter.ModelIter iter) 
		{
			// A null iterator is passed down as a null pointer.
			bool raw_ret = clutter_model_filter_iter(Handle, iter == null ? IntPtr.Zero : iter.Handle);
			bool ret = raw_ret;
			return ret;
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_model_get_type();

		/// <summary>
		/// Hides GLib.Object.GType with the type the native library reports for the model, fetched
		/// again on every access.
		/// </summary>
		public static new GLib.GType GType { 
			get {
				IntPtr raw_ret = clutter_model_get_type();
				GLib.GType ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_model_insertv(IntPtr raw, uint row, uint n_columns, out uint columns, IntPtr values);

		public uint Insertv(uint row, uint n_columns, GLib.Value values) 
		{
			uint columns;
			// Same marshalling as Prependv, with row naming the insert position.
			IntPtr native_values = GLib.Marshaller.StructureToPtrAlloc (values);
			clutter_model_insertv(Handle, row, n_columns, out columns, native_values);
			values = (GLib.Value) Marshal.PtrToStructure (native_values, typeof(GLib.Value));
			Marshal.FreeHGlobal (native_values);
			return columns;
		}

		[Obsolete]
		protected Model(GLib.GType gtype) : base(gtype) {}
		/// <summary>
		/// Wraps an existing native instance given by raw.
		/// </summary>
		public Model(IntPtr raw) : base(raw) {}

		/// <summary>
		/// base(IntPtr.Zero) leaves the handle unset until CreateNativeObject builds the native
		/// instance, here with no property names and no values.
		/// </summary>
		protected Model () : base (IntPtr.Zero)
		{
			CreateNativeObject (new string [0], new GLib.Value[0]);
		}
	}
}
