// Stand-in for the engine's device side: the screen, one finger and the keyboard as fed by the host,
// the main camera, 2D hit tests, sprites, sound (written to standard output as "[sound] <clip>") and
// PlayerPrefs kept in a plain text file. Only what the game's scripts, example/ and tests/ call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        Space
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>
    /// One finger, which also reads as mouse button 0, and one key press a frame, both set by the host
    /// before a frame. A finger that lifted is gone after its frame; one that began or moved stays
    /// down, stationary, until the host moves or lifts it.
    /// </summary>
    public static class Input
    {
        static Touch? finger;
        static KeyCode? key;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => finger.HasValue ? 1 : 0;
        public static Touch[] touches => finger.HasValue ? new[] { finger.Value } : new Touch[0];

        public static bool GetMouseButton(int button)
        {
            return finger.HasValue && finger.Value.phase != TouchPhase.Ended;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return finger.HasValue && finger.Value.phase == TouchPhase.Ended;
        }

        public static bool GetKeyDown(KeyCode code)
        {
            return key == code;
        }

        public static void SetTouch(TouchPhase phase, Vector2 screenPosition)
        {
            finger = new Touch { phase = phase, position = screenPosition };
            mousePosition = screenPosition;
        }

        public static void PressKey(KeyCode code)
        {
            key = code;
        }

        internal static void EndFrame()
        {
            key = null;
            if (finger.HasValue)
            {
                finger = finger.Value.phase == TouchPhase.Ended ? null : new Touch { phase = TouchPhase.Stationary, position = finger.Value.position };
            }
        }

        internal static void Clear()
        {
            finger = null;
            key = null;
        }
    }

    /// <summary>
    /// An orthographic camera looking along +z, orthographicSize world units from the centre to the
    /// top of the screen.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5f;

        public static Camera main => Object.FindObjectsOfType<Camera>(false).FirstOrDefault();

        float PixelsPerUnit => Screen.height / (2f * orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var centre = transform.position;
            return new Vector3(centre.x + (screen.x - Screen.width / 2f) / PixelsPerUnit, centre.y + (screen.y - Screen.height / 2f) / PixelsPerUnit, centre.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var centre = transform.position;
            return new Vector3(Screen.width / 2f + (world.x - centre.x) * PixelsPerUnit, Screen.height / 2f + (world.y - centre.y) * PixelsPerUnit, world.z - centre.z);
        }
    }

    public class Collider2D : Component
    {
    }

    /// <summary>
    /// A box of size world units centred on the object.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only the point test that a zero direction makes: the active box that holds the origin,
        /// the one nearest the camera where several do.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = Object.FindObjectsOfType<BoxCollider2D>(false)
                .Where(b => Math.Abs(origin.x - b.transform.position.x) <= b.size.x / 2 && Math.Abs(origin.y - b.transform.position.y) <= b.size.y / 2)
                .OrderBy(b => b.transform.position.z).FirstOrDefault();
            return new RaycastHit2D { collider = hit };
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// The device stand-in: a sound played is a line "[sound] name" on standard output.
    /// </summary>
    public class AudioSource : Component
    {
        public bool mute;

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!mute)
            {
                Console.WriteLine("[sound] " + clip?.name);
            }
        }
    }

    /// <summary>
    /// Saved values in a plain text file, one key=value a line, read at launch and written on each Set.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string path;

        internal static void Load(string file)
        {
            path = file;
            values.Clear();
            if (File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file).Where(l => l.Contains('=')))
                {
                    values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
            }
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out var value) && int.TryParse(value, out int number) ? number : 0;
        }

        public static string GetString(string key)
        {
            return values.TryGetValue(key, out var value) ? value : "";
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            File.WriteAllLines(path, values.Select(v => v.Key + "=" + v.Value));
        }
    }
}
