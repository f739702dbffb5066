/*
 * Exposes static calls for initialising the native library, running and leaving its main loop,
 * and reading the loop's current nesting level, all passed straight to the native library.
 */
namespace Clutter {
	using System;
	using System.Runtime.InteropServices;

	public class Main {
		
		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern int clutter_init(IntPtr argc, IntPtr argv);

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_main();

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern void clutter_main_quit();

		[DllImport("libclutter-win32-1.0-0.dll")]
		static extern int clutter_main_level();

		public Main () 
		{
		}

		/// <summary>
		/// Initialises the native library with no command-line arguments.
		/// </summary>
		public static Clutter.InitError Init()
		{
			int raw_ret = clutter_init(IntPtr.Zero, IntPtr.Zero);
			Clutter.InitError ret = (Clutter.InitError) raw_ret;
			return ret;
		}

		public static void Run()
		{
			clutter_main();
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
