/*
 * The depth behaviour's own part of its class struct, which follows the behaviour class struct:
 * Clutter's ClutterBehaviourDepthClass adds no slots to ClutterBehaviourClass.
 */
namespace Clutter {
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	internal struct ClutterBehaviourDepthClass {
	}
}
