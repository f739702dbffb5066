namespace Clutter.Tests {
	using NUnit.Framework;

	// Clutter is initialised once for the whole run, as a program would.
	[SetUpFixture]
	public class SetUp {

		[SetUp]
		public void InitClutter ()
		{
			Assert.AreEqual (InitError.Success, Main.Init ());
		}
	}
}
