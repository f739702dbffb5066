/*
 * Callback for ActorsForeach, called with the behaviour and each applied actor.
 */
namespace Clutter {
	using System;

	public delegate void BehaviourForeachFunc(Clutter.Behaviour behaviour, Clutter.Actor actor);
}
