/*
 * Exposes the native init error quark as a plain int, returning the native value unchanged; the
 * empty constructor has no effect because the only member is static.
 */
namespace Clutter {
	using System.Runtime.InteropServices;

	public class Init {
		
		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern int clutter_init_error_quark();

		public Init () 
		{
		}

		public static int ErrorQuark()
		{
			int raw_ret = clutter_init_error_quark();
			int ret = raw_ret;
			return ret;
		}

		
	}
}
