// Stands in for the Anti-Cheat Toolkit (CodeStage): obscured values and prefs.
using System;
using System.Globalization;
using System.Text;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// An int kept XOR-hidden in memory with its own random key, beside a plain copy that a memory
    /// editor would find. A read whose hidden value differs from the plain copy is reported.
    /// </summary>
    [Serializable]
    public struct ObscuredInt
    {
        private int m_key;
        private int m_hiddenValue;
        private int m_fakeValue;

        private ObscuredInt(int value)
        {
            m_key = System.Random.Shared.Next(1, int.MaxValue);
            m_hiddenValue = value ^ m_key;
            m_fakeValue = value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.GetValue();
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return value.GetValue() + 1;
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return value.GetValue() - 1;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && GetValue() == ((ObscuredInt)obj).GetValue();
        }

        public override int GetHashCode()
        {
            return GetValue().GetHashCode();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }

        private int GetValue()
        {
            int value = m_hiddenValue ^ m_key;
            if (value != m_fakeValue)
            {
                ObscuredCheatingDetector.OnCheatingDetected();
            }
            return value;
        }
    }

    /// <summary>
    /// A float kept hidden as its int bits XORed with its own random key, beside a plain copy.
    /// </summary>
    [Serializable]
    public struct ObscuredFloat
    {
        private int m_key;
        private int m_hiddenBits;
        private float m_fakeValue;

        private ObscuredFloat(float value)
        {
            m_key = System.Random.Shared.Next(1, int.MaxValue);
            m_hiddenBits = BitConverter.SingleToInt32Bits(value) ^ m_key;
            m_fakeValue = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.GetValue();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat && GetValue().Equals(((ObscuredFloat)obj).GetValue());
        }

        public override int GetHashCode()
        {
            return GetValue().GetHashCode();
        }

        public override string ToString()
        {
            return GetValue().ToString();
        }

        private float GetValue()
        {
            int bits = m_hiddenBits ^ m_key;
            if (bits != BitConverter.SingleToInt32Bits(m_fakeValue))
            {
                ObscuredCheatingDetector.OnCheatingDetected();
            }
            return BitConverter.Int32BitsToSingle(bits);
        }
    }

    /// <summary>
    /// Prefs stored on PlayerPrefs as the value text XORed with the CryptoKey bytes, in base64.
    /// A missing or unreadable entry gives the default.
    /// </summary>
    public static class ObscuredPrefs
    {
        private static string m_cryptoKey = "ObscuredPrefsKey";

        public static string CryptoKey
        {
            get { return m_cryptoKey; }
            set { m_cryptoKey = value ?? string.Empty; }
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetString(key, Encrypt(value.ToString(CultureInfo.InvariantCulture)));
        }

        public static int GetInt(string key, int defaultValue)
        {
            string text = Decrypt(PlayerPrefs.GetString(key, string.Empty));
            int value;
            if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetBool(string key, bool value)
        {
            SetInt(key, value ? 1 : 0);
        }

        public static bool GetBool(string key)
        {
            return GetBool(key, false);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        private static string Encrypt(string text)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
        }

        private static string Decrypt(string stored)
        {
            if (string.IsNullOrEmpty(stored))
            {
                return null;
            }
            try
            {
                return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(stored)));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static byte[] Xor(byte[] data)
        {
            byte[] key = Encoding.UTF8.GetBytes(m_cryptoKey);
            if (key.Length > 0)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] ^= key[i % key.Length];
                }
            }
            return data;
        }
    }
}
