/*
 * GObject type-system helpers used by the class-struct code of every wrapper and by the interface
 * adapters: the class pointer and class size of a type, the nearest type that is not one that
 * glib-sharp registered for a managed subclass, and the instance check for an interface adapter.
 */
namespace Clutter {
	using System;
	using System.Runtime.InteropServices;

	internal static class GTypeExtensions {

		[StructLayout(LayoutKind.Sequential)]
		struct GTypeQuery {
			public IntPtr Type;
			public IntPtr TypeName;
			public uint ClassSize;
			public uint InstanceSize;
		}

		[DllImport("libgobject-2.0-0.dll")]
		static extern IntPtr g_type_class_peek(IntPtr gtype);

		[DllImport("libgobject-2.0-0.dll")]
		static extern IntPtr g_type_class_ref(IntPtr gtype);

		[DllImport("libgobject-2.0-0.dll")]
		static extern void g_type_query(IntPtr gtype, out GTypeQuery query);

		[DllImport("libgobject-2.0-0.dll")]
		static extern IntPtr g_type_parent(IntPtr gtype);

		[DllImport("libgobject-2.0-0.dll")]
		static extern IntPtr g_type_name(IntPtr gtype);

		[DllImport("libgobject-2.0-0.dll")]
		static extern bool g_type_check_instance_is_a(IntPtr instance, IntPtr iface_type);

		/// <summary>
		/// The class of a type that has none yet is made, and kept for the life of the process.
		/// </summary>
		public static IntPtr GetClassPtr (this GLib.GType gtype)
		{
			IntPtr klass = g_type_class_peek (gtype.Val);
			if (klass == IntPtr.Zero)
				klass = g_type_class_ref (gtype.Val);
			return klass;
		}

		public static uint GetClassSize (GLib.GType gtype)
		{
			GTypeQuery query;
			g_type_query (gtype.Val, out query);
			return query.ClassSize;
		}

		public static uint GetClassSize (System.Type type)
		{
			return GetClassSize ((GLib.GType) type);
		}

		/// <summary>
		/// Walks up from gtype past the types that glib-sharp registered for managed subclasses,
		/// whose names start with "__gtksharp_", to the first type that native code implements.
		/// </summary>
		public static GLib.GType GetThresholdType (GLib.GType gtype)
		{
			IntPtr type = gtype.Val;
			while (GLib.Marshaller.Utf8PtrToString (g_type_name (type)).StartsWith ("__gtksharp_"))
				type = g_type_parent (type);
			return new GLib.GType (type);
		}

		public static bool IsInstance (GLib.GType gtype, IntPtr instance)
		{
			return g_type_check_instance_is_a (instance, gtype.Val);
		}
	}
}
