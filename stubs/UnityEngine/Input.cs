// Stands in for the Unity engine: input set by the host, player prefs kept in a file, screenshots.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        O = 111
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        static Vector3 s_Mouse;
        static Vector3 s_LastMouse;
        static bool s_Button;
        static bool s_PrevButton;
        static float s_AxisX;
        static float s_AxisY;
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return s_Mouse; } }
        public static bool multiTouchEnabled { internal get; set; }
        /// <summary>
        /// touchCount is fixed at 0 and GetTouch returns a default Touch for any index, so no touch
        /// input ever arrives in this stub; Unity reports the live touches and throws for an index
        /// out of range.
        /// </summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index)
        {
            return new Touch();
        }

        /// <summary>
        /// Only button 0 is tracked here, so any other button number gives false, while Unity also
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Button && !s_PrevButton;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !s_Button && s_PrevButton;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_Keys.Contains(key) && s_PrevKeys.Contains(key);
        }

        // "Mouse X" and "Mouse Y" are the pointer's move since the last frame, times 0.1.
        public static float GetAxis(string axisName)
        {
            // Any axis name other than these two gives 0 in this stub; Unity throws an
            // ArgumentException for an axis that is not set up.
            return axisName == "Mouse X" ? s_AxisX : axisName == "Mouse Y" ? s_AxisY : 0f;
        }

        // Host-facing: the pointer, button 0 and keys, as the next frame will see them.
        public static void SetMousePosition(Vector3 position)
        {
            s_Mouse = position;
        }

        public static void SetMouseButton(bool down)
        {
            s_Button = down;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                s_Keys.Add(key);
            }
            else
            {
                s_Keys.Remove(key);
            }
        }

        internal static void BeginFrame()
        {
            s_AxisX = (s_Mouse.x - s_LastMouse.x) * 0.1f;
            s_AxisY = (s_Mouse.y - s_LastMouse.y) * 0.1f;
            s_LastMouse = s_Mouse;
        }

        internal static void EndFrame()
        {
            s_PrevButton = s_Button;
            s_PrevKeys.Clear();
            s_PrevKeys.UnionWith(s_Keys);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string s_Path;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values == null || s_Path != path)
                {
                    s_Path = path;
                    s_Values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        static string Get(string key)
        {
            return Values.TryGetValue(key, out var value) ? value : null;
        }

        static void Set(string key, string value)
        {
            // Every set rewrites the whole JSON file at once, whereas Unity keeps changes in
            // memory until PlayerPrefs.Save is called or the application quits.
            Values[key] = value;
            File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Values));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return float.TryParse(Get(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key, int defaultValue)
        {
            return int.TryParse(Get(key), out var v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key) ?? defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }
    }

    public static class ScreenCapture
    {
        // Writes a blank PNG of the screen's size; like Unity, it does not create the folder.
        public static void CaptureScreenshot(string filename)
        {
            try
            {
                File.WriteAllBytes(filename, BlankPng(Screen.width, Screen.height));
            }
            catch (IOException e)
            {
                Debug.LogError("Failed to store screen shot (" + e.Message + ")");
            }
        }

        static byte[] BlankPng(int width, int height)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            WriteChunk(png, "IHDR", header);
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                zlib.Write(new byte[height * (1 + width * 3)]);
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            stream.Write(head);
            stream.Write(data);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            var tail = new byte[4];
            WriteBigEndian(tail, 0, (int)~crc);
            stream.Write(tail);
        }
    }
}
