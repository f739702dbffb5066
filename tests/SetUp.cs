namespace Clutter.Tests {
	using System.IO;
	using NUnit.Framework;

	// Clutter is initialised once for the whole run, as a program would.
	[SetUpFixture]
	public class SetUp {

		[SetUp]
		public void InitClutter ()
		{
			Assert.AreEqual (InitError.Success, Main.Init ());
		}

		// The full path of a file of tests/, run from build/.
		public static string DataFile (string name)
		{
			return Path.GetFullPath (Path.Combine (Path.GetDirectoryName (typeof (SetUp).Assembly.Location), Path.Combine ("../tests", name)));
		}
	}
}
