/*
 * Exposes static calls for leaving the main loop and for reading its current nesting level, both
 * passed straight to the native library.
 */
namespace Clutter {
	using System.Runtime.InteropServices;

	public class Main {
		
		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_main_quit();

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern int clutter_main_level();

		public Main () 
		{
		}

		/// <summary>
		/// Calls the native quit function directly.
		/// </summary>
		public static void Quit()
		{
			clutter_main_quit();
		}

		public static int Level()
		{
			int raw_ret = clutter_main_level();
			int ret = raw_ret;
			return ret;
		}

		
	}
}
