/*
 * Stand-in for a media player that implements Clutter's ClutterMedia interface, which no Debian
 * package provides any more. It hands the work on to GStreamer's playbin, with fake sinks so that
 * nothing needs a sound card or a window, and emits ClutterMedia's "eos" and "error" signals from
 * playbin's bus. stub_media_player_new () makes one.
 */
#include <clutter/clutter.h>
#include <gst/gst.h>

typedef struct {
  GObject parent;
  GstElement *playbin;
  gchar *uri;
  gboolean playing;
  gboolean buffering;
  gdouble buffer_fill;
} StubMediaPlayer;

typedef struct {
  GObjectClass parent_class;
} StubMediaPlayerClass;

enum {
  PROP_0,
  PROP_URI,
  PROP_PLAYING,
  PROP_PROGRESS,
  PROP_SUBTITLE_URI,
  PROP_SUBTITLE_FONT_NAME,
  PROP_AUDIO_VOLUME,
  PROP_CAN_SEEK,
  PROP_BUFFER_FILL,
  PROP_DURATION
};

static void
stub_media_player_media_init (ClutterMediaIface *iface)
{
}

G_DEFINE_TYPE_WITH_CODE (StubMediaPlayer, stub_media_player, G_TYPE_OBJECT,
                         G_IMPLEMENT_INTERFACE (CLUTTER_TYPE_MEDIA, stub_media_player_media_init))

static gdouble
query_seconds (StubMediaPlayer *self, gboolean position)
{
  gint64 value = 0;

  if (position)
    gst_element_query_position (self->playbin, GST_FORMAT_TIME, &value);
  else
    gst_element_query_duration (self->playbin, GST_FORMAT_TIME, &value);
  return (gdouble) value / GST_SECOND;
}

static gboolean
can_seek (StubMediaPlayer *self)
{
  GstQuery *query = gst_query_new_seeking (GST_FORMAT_TIME);
  gboolean seekable = FALSE;

  if (gst_element_query (self->playbin, query))
    gst_query_parse_seeking (query, NULL, &seekable, NULL, NULL);
  gst_query_unref (query);
  return seekable;
}

static void
set_uri (StubMediaPlayer *self, const gchar *uri)
{
  g_free (self->uri);
  self->uri = g_strdup (uri);
  gst_element_set_state (self->playbin, GST_STATE_NULL);
  g_object_set (self->playbin, "uri", uri, NULL);
  self->buffering = FALSE;
  self->buffer_fill = 0.0;
  if (uri != NULL)
    gst_element_set_state (self->playbin, self->playing ? GST_STATE_PLAYING : GST_STATE_PAUSED);
}

static gboolean
bus_message (GstBus *bus, GstMessage *message, gpointer data)
{
  StubMediaPlayer *self = data;
  GError *error = NULL;
  gint percent;

  switch (GST_MESSAGE_TYPE (message))
    {
    case GST_MESSAGE_EOS:
      g_signal_emit_by_name (self, "eos");
      break;
    case GST_MESSAGE_ERROR:
      gst_message_parse_error (message, &error, NULL);
      g_signal_emit_by_name (self, "error", error);
      g_error_free (error);
      break;
    case GST_MESSAGE_BUFFERING:
      gst_message_parse_buffering (message, &percent);
      self->buffering = percent < 100;
      self->buffer_fill = percent / 100.0;
      g_object_notify (G_OBJECT (self), "buffer-fill");
      break;
    case GST_MESSAGE_ASYNC_DONE:
      /* A stream that needs no buffering, such as a local file, is full once prerolled. */
      if (!self->buffering)
        self->buffer_fill = 1.0;
      break;
    default:
      break;
    }
  return TRUE;
}

static void
stub_media_player_set_property (GObject *object, guint prop_id, const GValue *value, GParamSpec *pspec)
{
  StubMediaPlayer *self = (StubMediaPlayer *) object;
  gdouble duration;

  switch (prop_id)
    {
    case PROP_URI:
      set_uri (self, g_value_get_string (value));
      break;
    case PROP_PLAYING:
      self->playing = g_value_get_boolean (value);
      gst_element_set_state (self->playbin, self->playing ? GST_STATE_PLAYING : GST_STATE_PAUSED);
      break;
    case PROP_PROGRESS:
      duration = query_seconds (self, FALSE);
      gst_element_seek_simple (self->playbin, GST_FORMAT_TIME, GST_SEEK_FLAG_FLUSH | GST_SEEK_FLAG_ACCURATE,
                               (gint64) (g_value_get_double (value) * duration * GST_SECOND));
      break;
    case PROP_SUBTITLE_URI:
      g_object_set_property (G_OBJECT (self->playbin), "suburi", value);
      break;
    case PROP_SUBTITLE_FONT_NAME:
      g_object_set_property (G_OBJECT (self->playbin), "subtitle-font-desc", value);
      break;
    case PROP_AUDIO_VOLUME:
      g_object_set_property (G_OBJECT (self->playbin), "volume", value);
      break;
    default:
      G_OBJECT_WARN_INVALID_PROPERTY_ID (object, prop_id, pspec);
    }
}

static void
stub_media_player_get_property (GObject *object, guint prop_id, GValue *value, GParamSpec *pspec)
{
  StubMediaPlayer *self = (StubMediaPlayer *) object;
  gdouble duration;

  switch (prop_id)
    {
    case PROP_URI:
      g_value_set_string (value, self->uri);
      break;
    case PROP_PLAYING:
      g_value_set_boolean (value, self->playing);
      break;
    case PROP_PROGRESS:
      duration = query_seconds (self, FALSE);
      g_value_set_double (value, duration > 0 ? query_seconds (self, TRUE) / duration : 0.0);
      break;
    case PROP_SUBTITLE_URI:
      g_object_get_property (G_OBJECT (self->playbin), "suburi", value);
      break;
    case PROP_SUBTITLE_FONT_NAME:
      g_object_get_property (G_OBJECT (self->playbin), "subtitle-font-desc", value);
      break;
    case PROP_AUDIO_VOLUME:
      g_object_get_property (G_OBJECT (self->playbin), "volume", value);
      break;
    case PROP_CAN_SEEK:
      g_value_set_boolean (value, can_seek (self));
      break;
    case PROP_BUFFER_FILL:
      g_value_set_double (value, self->buffer_fill);
      break;
    case PROP_DURATION:
      g_value_set_double (value, query_seconds (self, FALSE));
      break;
    default:
      G_OBJECT_WARN_INVALID_PROPERTY_ID (object, prop_id, pspec);
    }
}

static void
stub_media_player_finalize (GObject *object)
{
  StubMediaPlayer *self = (StubMediaPlayer *) object;

  gst_bus_remove_watch (GST_ELEMENT_BUS (self->playbin));
  gst_element_set_state (self->playbin, GST_STATE_NULL);
  gst_object_unref (self->playbin);
  g_free (self->uri);
  G_OBJECT_CLASS (stub_media_player_parent_class)->finalize (object);
}

static void
stub_media_player_class_init (StubMediaPlayerClass *klass)
{
  GObjectClass *object_class = G_OBJECT_CLASS (klass);

  object_class->set_property = stub_media_player_set_property;
  object_class->get_property = stub_media_player_get_property;
  object_class->finalize = stub_media_player_finalize;
  g_object_class_override_property (object_class, PROP_URI, "uri");
  g_object_class_override_property (object_class, PROP_PLAYING, "playing");
  g_object_class_override_property (object_class, PROP_PROGRESS, "progress");
  g_object_class_override_property (object_class, PROP_SUBTITLE_URI, "subtitle-uri");
  g_object_class_override_property (object_class, PROP_SUBTITLE_FONT_NAME, "subtitle-font-name");
  g_object_class_override_property (object_class, PROP_AUDIO_VOLUME, "audio-volume");
  g_object_class_override_property (object_class, PROP_CAN_SEEK, "can-seek");
  g_object_class_override_property (object_class, PROP_BUFFER_FILL, "buffer-fill");
  g_object_class_override_property (object_class, PROP_DURATION, "duration");
}

/* A sink that drops what it gets at the pace of the stream's clock. */
static GstElement *
fake_sink (void)
{
  GstElement *sink = gst_element_factory_make ("fakesink", NULL);

  g_object_set (sink, "sync", TRUE, NULL);
  return sink;
}

static void
stub_media_player_init (StubMediaPlayer *self)
{
  self->playbin = gst_element_factory_make ("playbin", NULL);
  g_object_set (self->playbin, "video-sink", fake_sink (), "audio-sink", fake_sink (), NULL);
  gst_bus_add_watch (GST_ELEMENT_BUS (self->playbin), bus_message, self);
}

GObject *
stub_media_player_new (void)
{
  gst_init (NULL, NULL);
  return g_object_new (stub_media_player_get_type (), NULL);
}
