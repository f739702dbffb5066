/*
 * Stand-in for two functions that Clutter.dll imports from Clutter and that Debian's Clutter 1.26
 * does not export, its master clock and stage window types being private there. Each answers
 * with Clutter's own type, looked up by name; Clutter.dll.config routes just these two functions
 * here.
 */
#include <clutter/clutter.h>

GType
clutter_master_clock_get_type (void)
{
  GType type = g_type_from_name ("ClutterMasterClock");

  if (type == 0)
    {
      /* Clutter makes its master clock when a timeline first starts. */
      ClutterTimeline *timeline = clutter_timeline_new (1);

      clutter_timeline_start (timeline);
      clutter_timeline_stop (timeline);
      g_object_unref (timeline);
      type = g_type_from_name ("ClutterMasterClock");
    }

  return type;
}

GType
clutter_stage_window_get_type (void)
{
  return g_type_from_name ("ClutterStageWindow");
}
