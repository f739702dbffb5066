namespace Clutter.Tests {
	using System;
	using NUnit.Framework;

	[TestFixture]
	public class BehaviourTests {

		class AppliedBehaviour : Behaviour {
			public Actor Applied;

			protected override void OnApplied (Actor actor)
			{
				Applied = actor;
				base.OnApplied (actor);
			}
		}

		[Test]
		public void OnAppliedOverrideIsCalled ()
		{
			Stage stage = new Stage ();
			AppliedBehaviour behaviour = new AppliedBehaviour ();
			behaviour.Apply (stage);
			Assert.AreEqual (stage.Handle, behaviour.Applied.Handle);
			Assert.AreEqual (1, behaviour.NActors);
		}
	}
}
