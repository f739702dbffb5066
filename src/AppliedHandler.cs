/*
 * Handler shape for behaviour Applied events: sender plus AppliedArgs.
 */
namespace Clutter {
	using System;

	public delegate void AppliedHandler(object o, Clutter.AppliedArgs args);
}
