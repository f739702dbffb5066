/*
 * Wraps a native Clutter backend object for managed code. It exposes the backend's double-click,
 * font and resolution settings through P/Invoke properties, and its resolution-changed and
 * font-changed signals as events. It also lets managed subclasses override eleven native class
 * slots. For each slot X, OverrideX writes a static callback into the class struct of a GType.
 * Native code then calls X_cb, which finds the managed object and runs the virtual OnX. The
 * default OnX calls InternalX, which reads the slot from another type's cached class struct and
 * invokes that native function. Every slot shares the lazily created delegate fields, the
 * class_structs cache and class_offset.
 */
namespace Clutter {

	using System;
	using System.Collections;
	using System.Runtime.InteropServices;

	public class Backend : GLib.Object {

		/// <summary>
		/// Each callback delegate lives in a static field. Native class structs hold only a
		/// function pointer to it, and that pointer is invalid once the delegate is
		/// garbage-collected. One instance serves every GType that gets overridden.
		/// </summary>
		static PreParseNativeDelegate PreParse_cb_delegate;
		static PostParseNativeDelegate PostParse_cb_delegate;
		static CreateStageNativeDelegate CreateStage_cb_delegate;
		static InitEventsNativeDelegate InitEvents_cb_delegate;
		static InitFeaturesNativeDelegate InitFeatures_cb_delegate;
		static GetFeaturesNativeDelegate GetFeatures_cb_delegate;
		static RedrawNativeDelegate Redraw_cb_delegate;
		static CreateContextNativeDelegate CreateContext_cb_delegate;
		static EnsureContextNativeDelegate EnsureContext_cb_delegate;
		static ResolutionChangedNativeDelegate ResolutionChanged_cb_delegate;
		static FontChangedNativeDelegate FontChanged_cb_delegate;
		/// <summary>
		/// Maps a GType to the class-struct snapshot read for it with use_cache true. It is created
		/// on first use in GetClassStruct and is never refreshed or cleared.
		/// </summary>
		static Hashtable class_structs;

		/// <summary>
		/// Every import binds to the same native library by its DLL name, so all of them change
		/// together if that name changes.
		/// </summary>
		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern uint clutter_backend_get_double_click_distance(IntPtr raw);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_backend_set_double_click_distance(IntPtr raw, uint distance);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern uint clutter_backend_get_double_click_time(IntPtr raw);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_backend_set_double_click_time(IntPtr raw, uint msec);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_backend_get_font_name(IntPtr raw);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_backend_set_font_name(IntPtr raw, IntPtr font_name);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern double clutter_backend_get_resolution(IntPtr raw);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_backend_set_resolution(IntPtr raw, double dpi);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_backend_get_type();

		/// <summary>
		/// Passes the GType straight to the base constructor; marked Obsolete.
		/// </summary>
		[Obsolete]
		protected Backend (GLib.GType gtype) : base (gtype)
		{
		}

		/// <summary>
		/// Wraps an already existing native instance given by its pointer.
		/// </summary>
		public Backend (IntPtr raw) : base (raw)
		{
		}

		/// <summary>
		/// Starts with a zero handle and then creates the native instance with no construct
		/// properties. For a managed subclass, the instance is created for that subclass's GType.
		/// </summary>
		protected Backend () : base (IntPtr.Zero)
		{
			// The two empty arrays pair property names with values, so both must stay the same
			// length.
			CreateNativeObject (new string[0], new GLib.Value[0]);
		}

		/// <summary>
		/// Gives the size of the GObject class struct, computed once per process. The backend's own
		/// slots follow it in memory, so this is the byte offset from a class pointer to the
		/// PreParse field of ClutterBackendClass.
		/// </summary>
		static uint class_offset = GTypeExtensions.GetClassSize ((GLib.GType) typeof (GLib.Object));

		/// <summary>
		/// Looks up the signal on each add and remove rather than caching it, so the event has no
		/// managed state of its own.
		/// </summary>
		[GLib.Signal("resolution-changed")]
		public event System.EventHandler ResolutionChanged {
			add {
				GLib.Signal sig = GLib.Signal.Lookup (this, "resolution-changed");
				sig.AddDelegate (value);
			}
			remove {
				GLib.Signal sig = GLib.Signal.Lookup (this, "resolution-changed");
				sig.RemoveDelegate (value);
			}
		}

		[GLib.Signal("font-changed")]
		public event System.EventHandler FontChanged {
			add {
				GLib.Signal sig = GLib.Signal.Lookup (this, "font-changed");
				sig.AddDelegate (value);
			}
			remove {
				GLib.Signal sig = GLib.Signal.Lookup (this, "font-changed");
				sig.RemoveDelegate (value);
			}
		}

		/// <summary>
		/// Creates the delegate on the first read only; later reads return the same instance, which
		/// keeps the native pointer stable.
		/// </summary>
		private static PreParseNativeDelegate PreParseVMCallback {
			get {
				if (PreParse_cb_delegate == null)
					PreParse_cb_delegate = new PreParseNativeDelegate (PreParse_cb);
				return PreParse_cb_delegate;
			}
		}

		/// <summary>
		/// Named as ConnectionMethod in the attribute on OnPreParse, so the GLib binding can call
		/// it for a GType whose managed class overrides that method.
		/// </summary>
		private static void OverridePreParse (GLib.GType gtype)
		{
			OverridePreParseSlot (gtype, PreParseVMCallback);
		}

		/// <summary>
		/// Does a read-modify-write of the whole struct. The read skips the cache so that slots
		/// already set in native memory survive when the struct is written back with only PreParse
		/// changed. The same pattern repeats for every slot below.
		/// </summary>
		private static void OverridePreParseSlot (GLib.GType gtype, PreParseNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.PreParse = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		/// <summary>
		/// The out parameter is set before the try block, so it is assigned even when an exception
		/// escapes.
		/// </summary>
		private static bool PreParse_cb (IntPtr inst, out IntPtr error)
		{
			error = IntPtr.Zero;
			try {
				// If the instance is not a Backend, __obj is null. The call below then throws, and
				// the catch block reports it.
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				bool __result;
				__result = __obj.OnPreParse ();
				return __result;
			} catch (Exception e) {
				// Callbacks that return a value report exceptions as terminal (true) and rethrow.
				// The void callbacks pass false and return normally.
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		/// <summary>
		/// The default implementation chains to the native function of the type GetThresholdType
		/// returns.
		/// </summary>
		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverridePreParse")]
		protected virtual bool OnPreParse ()
		{
			return InternalPreParse ();
		}

		private bool InternalPreParse ()
		{
			// Reads the slot through the cache, so the first snapshot taken for that type is used
			// from then on. If this read used this object's own overridden type, it would find
			// PreParse_cb and call back into OnPreParse.
			PreParseNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).PreParse;
			// Slots that return a value and have no native implementation throw here. Void slots
			// return quietly, and GetFeatures returns zero flags.
			if (unmanaged == null) throw new InvalidOperationException ("No base method to invoke");

			// Receives the native error pointer; only the boolean result is returned to the
			// caller.
			IntPtr error = IntPtr.Zero;
			bool __result = unmanaged (this.Handle, out error);
			return __result;
		}

		private static PostParseNativeDelegate PostParseVMCallback {
			get {
				if (PostParse_cb_delegate == null)
					PostParse_cb_delegate = new PostParseNativeDelegate (PostParse_cb);
				return PostParse_cb_delegate;
			}
		}

		private static void OverridePostParse (GLib.GType gtype)
		{
			OverridePostParseSlot (gtype, PostParseVMCallback);
		}

		private static void OverridePostParseSlot (GLib.GType gtype, PostParseNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.PostParse = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		private static bool PostParse_cb (IntPtr inst, out IntPtr error)
		{
			error = IntPtr.Zero;
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				bool __result;
				__result = __obj.OnPostParse ();
				return __result;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverridePostParse")]
		protected virtual bool OnPostParse ()
		{
			return InternalPostParse ();
		}

		private bool InternalPostParse ()
		{
			PostParseNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).PostParse;
			if (unmanaged == null) throw new InvalidOperationException ("No base method to invoke");

			IntPtr error = IntPtr.Zero;
			bool __result = unmanaged (this.Handle, out error);
			return __result;
		}

		private static CreateStageNativeDelegate CreateStageVMCallback {
			get {
				if (CreateStage_cb_delegate == null)
					CreateStage_cb_delegate = new CreateStageNativeDelegate (CreateStage_cb);
				return CreateStage_cb_delegate;
			}
		}

		private static void OverrideCreateStage (GLib.GType gtype)
		{
			OverrideCreateStageSlot (gtype, CreateStageVMCallback);
		}

		private static void OverrideCreateStageSlot (GLib.GType gtype, CreateStageNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.CreateStage = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		/// <summary>
		/// A null wrapper pointer or a non-Stage object reaches OnCreateStage as null. A null actor
		/// result goes back to native code as a zero pointer.
		/// </summary>
		private static IntPtr CreateStage_cb (IntPtr inst, IntPtr wrapper, out IntPtr error)
		{
			error = IntPtr.Zero;
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				Clutter.Actor __result;
				// Both native pointers are looked up as managed wrappers before the virtual call.
				// Only the backend lookup passes the extra false argument.
				__result = __obj.OnCreateStage (GLib.Object.GetObject (wrapper) as Clutter.Stage);
				return __result == null ? IntPtr.Zero : __result.Handle;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverrideCreateStage")]
		protected virtual Clutter.Actor OnCreateStage (Clutter.Stage wrapper)
		{
			return InternalCreateStage (wrapper);
		}

		private Clutter.Actor InternalCreateStage (Clutter.Stage wrapper)
		{
			CreateStageNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).CreateStage;
			if (unmanaged == null) throw new InvalidOperationException ("No base method to invoke");

			IntPtr error = IntPtr.Zero;
			// A null managed stage is passed to native code as IntPtr.Zero.
			IntPtr __result = unmanaged (this.Handle, wrapper == null ? IntPtr.Zero : wrapper.Handle, out error);
			// The returned pointer becomes null here if the object is not an Actor.
			return GLib.Object.GetObject (__result) as Clutter.Actor;
		}

		private static InitEventsNativeDelegate InitEventsVMCallback {
			get {
				if (InitEvents_cb_delegate == null)
					InitEvents_cb_delegate = new InitEventsNativeDelegate (InitEvents_cb);
				return InitEvents_cb_delegate;
			}
		}

		private static void OverrideInitEvents (GLib.GType gtype)
		{
			OverrideInitEventsSlot (gtype, InitEventsVMCallback);
		}

		private static void OverrideInitEventsSlot (GLib.GType gtype, InitEventsNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.InitEvents = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		/// <summary>
		/// Has no result to return, so exceptions are reported as non-terminal and not rethrown.
		/// </summary>
		private static void InitEvents_cb (IntPtr inst)
		{
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				__obj.OnInitEvents ();
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverrideInitEvents")]
		protected virtual void OnInitEvents ()
		{
			InternalInitEvents ();
		}

		private void InternalInitEvents ()
		{
			InitEventsNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).InitEvents;
			// With no native implementation in the chain, initialising events does nothing.
			if (unmanaged == null) return;

			unmanaged (this.Handle);
		}

		private static InitFeaturesNativeDelegate InitFeaturesVMCallback {
			get {
				if (InitFeatures_cb_delegate == null)
					InitFeatures_cb_delegate = new InitFeaturesNativeDelegate (InitFeatures_cb);
				return InitFeatures_cb_delegate;
			}
		}

		private static void OverrideInitFeatures (GLib.GType gtype)
		{
			OverrideInitFeaturesSlot (gtype, InitFeaturesVMCallback);
		}

		private static void OverrideInitFeaturesSlot (GLib.GType gtype, InitFeaturesNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.InitFeatures = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		private static void InitFeatures_cb (IntPtr inst)
		{
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				__obj.OnInitFeatures ();
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverrideInitFeatures")]
		protected virtual void OnInitFeatures ()
		{
			InternalInitFeatures ();
		}

		private void InternalInitFeatures ()
		{
			InitFeaturesNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).InitFeatures;
			// A missing parent implementation makes feature initialisation a no-op.
			if (unmanaged == null) return;

			unmanaged (this.Handle);
		}

		private static GetFeaturesNativeDelegate GetFeaturesVMCallback {
			get {
				if (GetFeatures_cb_delegate == null)
					GetFeatures_cb_delegate = new GetFeaturesNativeDelegate (GetFeatures_cb);
				return GetFeatures_cb_delegate;
			}
		}

		private static void OverrideGetFeatures (GLib.GType gtype)
		{
			OverrideGetFeaturesSlot (gtype, GetFeaturesVMCallback);
		}

		private static void OverrideGetFeaturesSlot (GLib.GType gtype, GetFeaturesNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.GetFeatures = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		private static int GetFeatures_cb (IntPtr inst)
		{
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				Clutter.FeatureFlags __result;
				__result = __obj.OnGetFeatures ();
				// FeatureFlags goes back to native code as its raw integer bits.
				return (int) __result;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverrideGetFeatures")]
		protected virtual Clutter.FeatureFlags OnGetFeatures ()
		{
			return InternalGetFeatures ();
		}

		private Clutter.FeatureFlags InternalGetFeatures ()
		{
			GetFeaturesNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).GetFeatures;
			// With no native implementation, the result is the zero value: no feature flags set.
			if (unmanaged == null) return default (Clutter.FeatureFlags);

			int __result = unmanaged (this.Handle);
			// The raw bits map directly to flags. For example, a native result of 3 gives a
			// FeatureFlags value with bits 0 and 1 set.
			return (Clutter.FeatureFlags) __result;
		}

		private static RedrawNativeDelegate RedrawVMCallback {
			get {
				if (Redraw_cb_delegate == null)
					Redraw_cb_delegate = new RedrawNativeDelegate (Redraw_cb);
				return Redraw_cb_delegate;
			}
		}

		private static void OverrideRedraw (GLib.GType gtype)
		{
			OverrideRedrawSlot (gtype, RedrawVMCallback);
		}

		private static void OverrideRedrawSlot (GLib.GType gtype, RedrawNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.Redraw = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		/// <summary>
		/// The stage pointer is looked up as a Stage, so a non-Stage object arrives in OnRedraw as
		/// null.
		/// </summary>
		private static void Redraw_cb (IntPtr inst, IntPtr stage)
		{
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				__obj.OnRedraw (GLib.Object.GetObject (stage) as Clutter.Stage);
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverrideRedraw")]
		protected virtual void OnRedraw (Clutter.Stage stage)
		{
			InternalRedraw (stage);
		}

		private void InternalRedraw (Clutter.Stage stage)
		{
			RedrawNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).Redraw;
			if (unmanaged == null) return;

			// A null stage is forwarded to native code as a zero pointer.
			unmanaged (this.Handle, stage == null ? IntPtr.Zero : stage.Handle);
		}

		private static CreateContextNativeDelegate CreateContextVMCallback {
			get {
				if (CreateContext_cb_delegate == null)
					CreateContext_cb_delegate = new CreateContextNativeDelegate (CreateContext_cb);
				return CreateContext_cb_delegate;
			}
		}

		private static void OverrideCreateContext (GLib.GType gtype)
		{
			OverrideCreateContextSlot (gtype, CreateContextVMCallback);
		}

		private static void OverrideCreateContextSlot (GLib.GType gtype, CreateContextNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.CreateContext = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		/// <summary>
		/// Passes the offscreen flag through unchanged to the managed override.
		/// </summary>
		private static bool CreateContext_cb (IntPtr inst, bool is_offscreen, out IntPtr error)
		{
			error = IntPtr.Zero;
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				bool __result;
				__result = __obj.OnCreateContext (is_offscreen);
				return __result;
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, true);
				throw e;
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverrideCreateContext")]
		protected virtual bool OnCreateContext (bool is_offscreen)
		{
			return InternalCreateContext (is_offscreen);
		}

		private bool InternalCreateContext (bool is_offscreen)
		{
			CreateContextNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).CreateContext;
			// Creating a context has no fallback, so a missing native implementation raises
			// InvalidOperationException.
			if (unmanaged == null) throw new InvalidOperationException ("No base method to invoke");

			IntPtr error = IntPtr.Zero;
			bool __result = unmanaged (this.Handle, is_offscreen, out error);
			return __result;
		}

		private static EnsureContextNativeDelegate EnsureContextVMCallback {
			get {
				if (EnsureContext_cb_delegate == null)
					EnsureContext_cb_delegate = new EnsureContextNativeDelegate (EnsureContext_cb);
				return EnsureContext_cb_delegate;
			}
		}

		private static void OverrideEnsureContext (GLib.GType gtype)
		{
			OverrideEnsureContextSlot (gtype, EnsureContextVMCallback);
		}

		private static void OverrideEnsureContextSlot (GLib.GType gtype, EnsureContextNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.EnsureContext = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		private static void EnsureContext_cb (IntPtr inst, IntPtr stage)
		{
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				// Converts the stage pointer the same way Redraw_cb does.
				__obj.OnEnsureContext (GLib.Object.GetObject (stage) as Clutter.Stage);
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverrideEnsureContext")]
		protected virtual void OnEnsureContext (Clutter.Stage stage)
		{
			InternalEnsureContext (stage);
		}

		private void InternalEnsureContext (Clutter.Stage stage)
		{
			EnsureContextNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).EnsureContext;
			if (unmanaged == null) return;

			unmanaged (this.Handle, stage == null ? IntPtr.Zero : stage.Handle);
		}

		private static ResolutionChangedNativeDelegate ResolutionChangedVMCallback {
			get {
				if (ResolutionChanged_cb_delegate == null)
					ResolutionChanged_cb_delegate = new ResolutionChangedNativeDelegate (ResolutionChanged_cb);
				return ResolutionChanged_cb_delegate;
			}
		}

		private static void OverrideResolutionChanged (GLib.GType gtype)
		{
			OverrideResolutionChangedSlot (gtype, ResolutionChangedVMCallback);
		}

		private static void OverrideResolutionChangedSlot (GLib.GType gtype, ResolutionChangedNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.ResolutionChanged = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		/// <summary>
		/// Virtual slot behind the resolution-changed signal's default handler; it is separate from
		/// the ResolutionChanged event, which connects through GLib.Signal.
		/// </summary>
		private static void ResolutionChanged_cb (IntPtr inst)
		{
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				__obj.OnResolutionChanged ();
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverrideResolutionChanged")]
		protected virtual void OnResolutionChanged ()
		{
			InternalResolutionChanged ();
		}

		private void InternalResolutionChanged ()
		{
			ResolutionChangedNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).ResolutionChanged;
			if (unmanaged == null) return;

			unmanaged (this.Handle);
		}

		private static FontChangedNativeDelegate FontChangedVMCallback {
			get {
				if (FontChanged_cb_delegate == null)
					FontChanged_cb_delegate = new FontChangedNativeDelegate (FontChanged_cb);
				return FontChanged_cb_delegate;
			}
		}

		private static void OverrideFontChanged (GLib.GType gtype)
		{
			OverrideFontChangedSlot (gtype, FontChangedVMCallback);
		}

		private static void OverrideFontChangedSlot (GLib.GType gtype, FontChangedNativeDelegate callback)
		{
			ClutterBackendClass class_iface = GetClassStruct (gtype, false);
			class_iface.FontChanged = callback;
			OverrideClassStruct (gtype, class_iface);
		}

		/// <summary>
		/// Virtual slot behind the font-changed signal's default handler, using the same
		/// void-callback pattern as ResolutionChanged_cb.
		/// </summary>
		private static void FontChanged_cb (IntPtr inst)
		{
			try {
				Backend __obj = GLib.Object.GetObject (inst, false) as Backend;
				__obj.OnFontChanged ();
			} catch (Exception e) {
				GLib.ExceptionManager.RaiseUnhandledException (e, false);
			}
		}

		[GLib.DefaultSignalHandler(Type=typeof(Clutter.Backend), ConnectionMethod="OverrideFontChanged")]
		protected virtual void OnFontChanged ()
		{
			InternalFontChanged ();
		}

		private void InternalFontChanged ()
		{
			FontChangedNativeDelegate unmanaged = GetClassStruct (GTypeExtensions.GetThresholdType (this.LookupGType ()), true).FontChanged;
			if (unmanaged == null) return;

			unmanaged (this.Handle);
		}

		/// <summary>
		/// Reads the backend part of a GType's class struct into a managed copy. With use_cache
		/// true, the first read for a GType is stored and returned from then on. With false, native
		/// memory is always read and nothing is stored, which the Override*Slot methods rely on.
		/// </summary>
		static ClutterBackendClass GetClassStruct (GLib.GType gtype, bool use_cache)
		{
			if (class_structs == null)
				class_structs = new Hashtable ();

			// Contains is checked before Add, so Add never sees a duplicate key.
			if (use_cache && class_structs.Contains (gtype))
				return (ClutterBackendClass) class_structs [gtype];

			// The address is computed in 64-bit arithmetic. For example, a class pointer of 0x1000
			// and a class_offset of 136 give slots starting at 0x1088.
			IntPtr class_ptr = new IntPtr (GTypeExtensions.GetClassPtr (gtype).ToInt64 () + class_offset);
			// Marshalling turns each non-null function pointer into a delegate; a null pointer
			// becomes a null field, which the Internal* methods test for.
			ClutterBackendClass class_struct = (ClutterBackendClass) Marshal.PtrToStructure (class_ptr, typeof (ClutterBackendClass));
			if (use_cache)
				class_structs.Add (gtype, class_struct);
			return class_struct;
		}

		/// <summary>
		/// Writes the whole managed struct back over the slots of that GType's class at the same
		/// offset. Passing false means the old native contents are overwritten without being
		/// released.
		/// </summary>
		static void OverrideClassStruct (GLib.GType gtype, ClutterBackendClass class_struct)
		{
			IntPtr class_ptr = new IntPtr (GTypeExtensions.GetClassPtr (gtype).ToInt64 () + class_offset);
			// Every field is written back, AddOptions included, so the struct layout must match
			// the native one exactly.
			Marshal.StructureToPtr (class_struct, class_ptr, false);
		}

		/// <summary>
		/// Getter and setter pass straight through to native code; this wrapper does no range
		/// checking.
		/// </summary>
		public uint DoubleClickDistance {
			get {
				uint raw_ret = clutter_backend_get_double_click_distance(Handle);
				uint ret = raw_ret;
				return ret;
			}
			set {
				clutter_backend_set_double_click_distance(Handle, value);
			}
		}

		/// <summary>
		/// The setter's native parameter is named msec.
		/// </summary>
		public uint DoubleClickTime {
			get {
				uint raw_ret = clutter_backend_get_double_click_time(Handle);
				uint ret = raw_ret;
				return ret;
			}
			set {
				clutter_backend_set_double_click_time(Handle, value);
			}
		}

		/// <summary>
		/// The getter converts a UTF-8 pointer to a managed string and does not free it.
		/// </summary>
		public string FontName {
			get {
				IntPtr raw_ret = clutter_backend_get_font_name(Handle);
				string ret = GLib.Marshaller.Utf8PtrToString (raw_ret);
				return ret;
			}
			set {
				// The string is duplicated into GLib memory and freed right after the call, so
				// native code cannot use this pointer once the setter returns.
				IntPtr native_value = GLib.Marshaller.StringToPtrGStrdup (value);
				clutter_backend_set_font_name(Handle, native_value);
				GLib.Marshaller.Free (native_value);
			}
		}

		/// <summary>
		/// Resolution is a double; the native setter's parameter is named dpi.
		/// </summary>
		public double Resolution {
			get {
				double raw_ret = clutter_backend_get_resolution(Handle);
				double ret = raw_ret;
				return ret;
			}
			set {
				clutter_backend_set_resolution(Handle, value);
			}
		}

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern IntPtr clutter_get_default_backend();

		/// <summary>
		/// Wraps the process-wide default native backend; the result is null if that object is not
		/// a Backend.
		/// </summary>
		public static Clutter.Backend Default {
			get {
				IntPtr raw_ret = clutter_get_default_backend();
				Clutter.Backend ret = GLib.Object.GetObject(raw_ret) as Clutter.Backend;
				return ret;
			}
		}

		/// <summary>
		/// Uses new to hide the inherited GType and return the GType registered by the native
		/// library.
		/// </summary>
		public static new GLib.GType GType {
			get {
				IntPtr raw_ret = clutter_backend_get_type();
				GLib.GType ret = new GLib.GType(raw_ret);
				return ret;
			}
		}

		/// <summary>
		/// Fields must follow the native slot order exactly, starting right after the parent class
		/// struct.
		/// </summary>
		[StructLayout (LayoutKind.Sequential)]
		struct ClutterBackendClass {
			public PreParseNativeDelegate PreParse;
			public PostParseNativeDelegate PostParse;
			public CreateStageNativeDelegate CreateStage;
			public InitEventsNativeDelegate InitEvents;
			public InitFeaturesNativeDelegate InitFeatures;
			/// <summary>
			/// This slot is never overridden but keeps its place, so removing or reordering it
			/// would shift every later slot to the wrong native function.
			/// </summary>
			IntPtr AddOptions;
			public GetFeaturesNativeDelegate GetFeatures;
			public RedrawNativeDelegate Redraw;
			public CreateContextNativeDelegate CreateContext;
			public EnsureContextNativeDelegate EnsureContext;
			public ResolutionChangedNativeDelegate ResolutionChanged;
			public FontChangedNativeDelegate FontChanged;
		}

		/// <summary>
		/// CDeclCallback marks these delegates for the C calling convention that the native class
		/// slots use. Each signature must match its slot's native prototype.
		/// </summary>
		[GLib.CDeclCallback]
		delegate bool CreateContextNativeDelegate (IntPtr inst, bool is_offscreen, out IntPtr error);

		[GLib.CDeclCallback]
		delegate IntPtr CreateStageNativeDelegate (IntPtr inst, IntPtr wrapper, out IntPtr error);

		[GLib.CDeclCallback]
		delegate void EnsureContextNativeDelegate (IntPtr inst, IntPtr stage);

		[GLib.CDeclCallback]
		delegate void FontChangedNativeDelegate (IntPtr inst);

		[GLib.CDeclCallback]
		delegate int GetFeaturesNativeDelegate (IntPtr inst);

		[GLib.CDeclCallback]
		delegate void InitEventsNativeDelegate (IntPtr inst);

		[GLib.CDeclCallback]
		delegate void InitFeaturesNativeDelegate (IntPtr inst);

		/// <summary>
		/// PostParse shares PreParse's signature but has its own delegate type, so each struct
		/// field has a distinct type.
		/// </summary>
		[GLib.CDeclCallback]
		delegate bool PostParseNativeDelegate (IntPtr inst, out IntPtr error);

		[GLib.CDeclCallback]
		delegate bool PreParseNativeDelegate (IntPtr inst, out IntPtr error);

		[GLib.CDeclCallback]
		delegate void RedrawNativeDelegate (IntPtr inst, IntPtr stage);

		[GLib.CDeclCallback]
		delegate void ResolutionChangedNativeDelegate (IntPtr inst);
	}
}
