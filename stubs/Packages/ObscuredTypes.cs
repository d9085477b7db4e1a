// Stand-in for the anti-cheat obscured value types: each value is kept XOR-ed with a per-instance
// random key and converts to and from the plain type.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>An int kept XOR-ed with a random key.</summary>
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        int key, hidden;

        /// <summary>
        /// Only a key and the XOR-ed value are kept, with no decoy copy and no report to a cheating
        /// detector; the library's obscured types do detect and report changes made to their values
        /// in memory.
        /// </summary>
        ObscuredInt(int value)
        {
            key = Random.Shared.Next();
            hidden = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt o) { return o.hidden ^ o.key; }
        public static ObscuredInt operator ++(ObscuredInt o) { return new ObscuredInt((int)o + 1); }
        public static ObscuredInt operator --(ObscuredInt o) { return new ObscuredInt((int)o - 1); }

        public bool Equals(ObscuredInt other) { return (int)this == (int)other; }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return ((int)this).GetHashCode(); }
        public override string ToString() { return ((int)this).ToString(); }
    }

    /// <summary>A float whose bits are kept XOR-ed with a random key.</summary>
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        int key, hidden;

        ObscuredFloat(float value)
        {
            key = Random.Shared.Next();
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat o) { return BitConverter.Int32BitsToSingle(o.hidden ^ o.key); }

        public bool Equals(ObscuredFloat other) { return ((float)this).Equals((float)other); }
        public override bool Equals(object obj) { return obj is ObscuredFloat o && Equals(o); }
        public override int GetHashCode() { return ((float)this).GetHashCode(); }
        public override string ToString() { return ((float)this).ToString(); }
    }

    /// <summary>A bool kept as an int XOR-ed with a random key.</summary>
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        int key, hidden;

        ObscuredBool(bool value)
        {
            key = Random.Shared.Next();
            hidden = (value ? 1 : 0) ^ key;
        }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool o) { return (o.hidden ^ o.key) != 0; }

        public bool Equals(ObscuredBool other) { return (bool)this == (bool)other; }
        public override bool Equals(object obj) { return obj is ObscuredBool o && Equals(o); }
        public override int GetHashCode() { return ((bool)this).GetHashCode(); }
        public override string ToString() { return ((bool)this).ToString(); }
    }

    /// <summary>A string whose characters are kept XOR-ed with a random key (null stays null).</summary>
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        readonly char key;
        readonly char[] hidden;

        ObscuredString(string value)
        {
            key = (char)Random.Shared.Next(1, char.MaxValue);
            hidden = new char[value.Length];
            for (int i = 0; i < value.Length; i++)
                hidden[i] = (char)(value[i] ^ key);
        }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }

        public static implicit operator string(ObscuredString o)
        {
            if (o is null) return null;
            char[] plain = new char[o.hidden.Length];
            for (int i = 0; i < plain.Length; i++)
                plain[i] = (char)(o.hidden[i] ^ o.key);
            return new string(plain);
        }

        public bool Equals(ObscuredString other) { return other is not null && (string)this == (string)other; }
        public override bool Equals(object obj) { return Equals(obj as ObscuredString); }
        public override int GetHashCode() { return ((string)this).GetHashCode(); }
        public override string ToString() { return this; }
    }
}
