/*
 * Base for save data classes, with static helpers that write values and collections to a
 * BinaryWriter and read them back from a BinaryReader in the same order. Every collection is
 * written as an int count followed by its elements, and each reader reads that count and then
 * exactly that many elements. Subclasses implement Save and Load with these helpers, nested
 * SerializableData values are written through their own Save, and CheckVersion records and checks
 * a version read during Load. Because the format has no field tags, Load must read exactly the
 * sequence Save wrote or every later value is misread.
 */
using System.Collections.Generic;
using System.IO;
using System;

/// <summary>
/// Serializes user save data.
/// Provides helpers that write values, arrays, lists, dictionaries and sets to a binary stream and read them back.
/// </summary>
public abstract class SerializableData
{
    /// <summary>
    /// Stays -1 until CheckVersion stores the version read from the stream.
    /// </summary>
    public int loadedVersion = -1;

    #region Raw Serializers

    public static void SerializeInt(BinaryWriter writer, int x)
    {
        writer.Write(x);
    }

    public static int DeserializeInt(BinaryReader reader)
    {
        return reader.ReadInt32();
    }

    public static void SerializeBool(BinaryWriter writer, bool x)
    {
        writer.Write(x);
    }

    public static bool DeserializeBool(BinaryReader reader)
    {
        return reader.ReadBoolean();
    }

    public static void SerializeFloat(BinaryWriter writer, float x)
    {
        writer.Write(x);
    }

    public static float DeserializeFloat(BinaryReader reader)
    {
        return reader.ReadSingle();
    }

    public static void SerializeDouble(BinaryWriter writer, double x)
    {
        writer.Write(x);
    }

    public static double DeserializeDouble(BinaryReader reader)
    {
        return reader.ReadDouble();
    }

    public static void SerializeLong(BinaryWriter writer, long x)
    {
        writer.Write(x);
    }

    public static long DeserializeLong(BinaryReader reader)
    {
        return reader.ReadInt64();
    }

    public static void SerializeString(BinaryWriter writer, string x)
    {
        // A null string is written as empty, so after a round trip the field reads back as "" and
        // not null.
        if (x == null)
        {
            BeatniksDebugMgr.LogError("Tried to serialize null string");
            x = string.Empty;
        }
        // BinaryWriter writes a 7-bit encoded length prefix and then the UTF-8 bytes; ReadString
        // in DeserializeString reads that same layout.
        writer.Write(x);
    }

    public static string DeserializeString(BinaryReader reader)
    {
        return reader.ReadString();
    }

    #endregion

    #region Component Serializers

    /// <summary>
    /// Example: {5, 7} is written as three 4-byte ints, 2, 5 and 7, for 12 bytes. A null array
    /// throws when Length is read.
    /// </summary>
    public static void SerializeIntArray(BinaryWriter writer, int[] x)
    {
        SerializeInt(writer, x.Length);
        for (int i = 0; i < x.Length; ++i)
            SerializeInt(writer, x[i]);
    }

    public static int[] DeserializeIntArray(BinaryReader reader)
    {
        // The reader must sit exactly where the matching serializer began; a negative count makes
        // the array allocation throw OverflowException.
        int size = DeserializeInt(reader);
        int[] ret = new int[size];
        for (int i = 0; i < size; ++i)
            ret[i] = DeserializeInt(reader);
        return ret;
    }

    public static void SerializeFloatArray(BinaryWriter writer, float[] x)
    {
        SerializeInt(writer, x.Length);
        for (int i = 0; i < x.Length; ++i)
            SerializeFloat(writer, x[i]);
    }

    public static float[] DeserializeFloatArray(BinaryReader reader)
    {
        int size = DeserializeInt(reader);
        float[] ret = new float[size];
        for (int i = 0; i < size; ++i)
            ret[i] = DeserializeFloat(reader);
        return ret;
    }

    public static void SerializeStringArray(BinaryWriter writer, string[] x)
    {
        SerializeInt(writer, x.Length);
        for (int i = 0; i < x.Length; ++i)
            SerializeString(writer, x[i]);
    }

    public static string[] DeserializeStringArray(BinaryReader reader)
    {
        int size = DeserializeInt(reader);
        string[] ret = new string[size];
        for (int i = 0; i < size; ++i)
            ret[i] = DeserializeString(reader);
        return ret;
    }

    #endregion

    #region List Serializers

    /// <summary>
    /// Each element writes its own layout through Save; no per-element length is stored, so a
    /// reader cannot skip elements it does not understand.
    /// </summary>
    public static void SerializeSDList<T>(BinaryWriter writer, List<T> x) where T : SerializableData, new()
    {
        SerializeInt(writer, x.Count);
        foreach (T entry in x)
            entry.Save(writer);
    }

    public static List<T> DeserializeSDList<T>(BinaryReader reader) where T : SerializableData, new()
    {
        int size = DeserializeInt(reader);
        List<T> ret = new List<T>();
        for (int i = 0; i < size; ++i)
        {
            // The new() constraint lets each element be constructed empty and then filled by its
            // own Load.
            T item = new T();
            item.Load(reader);
            ret.Add(item);
        }
        return ret;
    }

    public static void SerializeStringList(BinaryWriter writer, List<string> x)
    {
        SerializeInt(writer, x.Count);
        foreach (string entry in x)
            SerializeString(writer, entry);
    }

    public static List<string> DeserializeStringList(BinaryReader reader)
    {
        int size = DeserializeInt(reader);
        List<string> ret = new List<string>();
        for (int i = 0; i < size; ++i)
        {
            string item = DeserializeString(reader);
            ret.Add(item);
        }
        return ret;
    }

    public static void SerializeIntList(BinaryWriter writer, List<int> x)
    {
        SerializeInt(writer, x.Count);
        foreach (int entry in x)
            SerializeInt(writer, entry);
    }

    public static List<int> DeserializeIntList(BinaryReader reader)
    {
        int size = DeserializeInt(reader);
        List<int> ret = new List<int>();
        for (int i = 0; i < size; ++i)
            ret.Add(DeserializeInt(reader));
        return ret;
    }

    #endregion

    #region Dictionary Serializers

    public static void SerializeStringFloatDict(BinaryWriter writer, Dictionary<string, float> x)
    {
        SerializeInt(writer, x.Count);
        // Dictionary enumeration order is not defined, so byte output can differ between saves of
        // equal data; reading rebuilds by key, so order does not matter for loading.
        foreach (KeyValuePair<string, float> pair in x)
        {
            SerializeString(writer, pair.Key);
            SerializeFloat(writer, pair.Value);
        }
    }

    public static Dictionary<string, float> DeserializeStringFloatDict(BinaryReader reader)
    {
        int size = DeserializeInt(reader);
        Dictionary<string, float> ret = new Dictionary<string, float>();
        for (int i = 0; i < size; ++i)
        {
            string k = DeserializeString(reader);
            float v = DeserializeFloat(reader);
            // Add throws ArgumentException on a duplicate key; a stream written from a Dictionary
            // holds each key once.
            ret.Add(k, v);
        }
        return ret;
    }

    public static void SerializeStringStringDict(BinaryWriter writer, Dictionary<string, string> x)
    {
        SerializeInt(writer, x.Count);
        foreach (KeyValuePair<string, string> pair in x)
        {
            SerializeString(writer, pair.Key);
            SerializeString(writer, pair.Value);
        }
    }

    public static Dictionary<string, string> DeserializeStringStringDict(BinaryReader reader)
    {
        int size = DeserializeInt(reader);
        Dictionary<string, string> ret = new Dictionary<string, string>();
        for (int i = 0; i < size; ++i)
        {
            string k = DeserializeString(reader);
            string v = DeserializeString(reader);
            ret.Add(k, v);
        }
        return ret;
    }

    public static void SerializeStringDoubleDict(BinaryWriter writer, Dictionary<string, double> x)
    {
        SerializeInt(writer, x.Count);
        foreach (KeyValuePair<string, double> pair in x)
        {
            SerializeString(writer, pair.Key);
            SerializeDouble(writer, pair.Value);
        }
    }

    public static Dictionary<string, double> DeserializeStringDoubleDict(BinaryReader reader)
    {
        int size = DeserializeInt(reader);
        Dictionary<string, double> ret = new Dictionary<string, double>();
        for (int i = 0; i < size; ++i)
        {
            string k = DeserializeString(reader);
            double v = DeserializeDouble(reader);
            ret.Add(k, v);
        }
        return ret;
    }

    public static void SerializeStringIntDict(BinaryWriter writer, Dictionary<string, int> x)
    {
        SerializeInt(writer, x.Count);
        foreach (KeyValuePair<string, int> pair in x)
        {
            SerializeString(writer, pair.Key);
            SerializeInt(writer, pair.Value);
        }
    }

    public static Dictionary<string, int> DeserializeStringIntDict(BinaryReader reader)
    {
        int size = DeserializeInt(reader);
        Dictionary<string, int> ret = new Dictionary<string, int>();
        for (int i = 0; i < size; ++i)
        {
            string k = DeserializeString(reader);
            int v = DeserializeInt(reader);
            ret.Add(k, v);
        }
        return ret;
    }

    public static void SerializeStringBoolDict(BinaryWriter writer, Dictionary<string, bool> x)
    {
        SerializeInt(writer, x.Count);
        foreach (KeyValuePair<string, bool> pair in x)
        {
            SerializeString(writer, pair.Key);
            SerializeBool(writer, pair.Value);
        }
    }

    public static Dictionary<string, bool> DeserializeStringBoolDict(BinaryReader reader)
    {
        int size = DeserializeInt(reader);
        Dictionary<string, bool> ret = new Dictionary<string, bool>();
        for (int i = 0; i < size; ++i)
        {
            string k = DeserializeString(reader);
            bool v = DeserializeBool(reader);
            ret.Add(k, v);
        }
        return ret;
    }

    public static void SerializeStringSDDict<T>(BinaryWriter writer, Dictionary<string, T> x) where T : SerializableData, new()
    {
        SerializeInt(writer, x.Count);
        foreach (KeyValuePair<string, T> pair in x)
        {
            SerializeString(writer, pair.Key);
            // The value's Save follows its key directly, so DeserializeStringSDDict reads the key
            // and then hands the reader to a fresh T's Load.
            pair.Value.Save(writer);
        }
    }

    public static Dictionary<string, T> DeserializeStringSDDict<T>(BinaryReader reader) where T : SerializableData, new()
    {
        int size = DeserializeInt(reader);
        Dictionary<string, T> ret = new Dictionary<string, T>();
        for (int i = 0; i < size; ++i)
        {
            string k = DeserializeString(reader);
            T v = new T();
            v.Load(reader);
            ret.Add(k, v);
        }
        return ret;
    }

    public static void SerializeIntSDDict<T>(BinaryWriter writer, Dictionary<int, T> x) where T : SerializableData, new()
    {
        SerializeInt(writer, x.Count);
        foreach (KeyValuePair<int, T> pair in x)
        {
            SerializeInt(writer, pair.Key);
            pair.Value.Save(writer);
        }
    }

    public static Dictionary<int, T> DeserializeIntSDDict<T>(BinaryReader reader) where T : SerializableData, new()
    {
        int size = DeserializeInt(reader);
        Dictionary<int, T> ret = new Dictionary<int, T>();
        for (int i = 0; i < size; ++i)
        {
            int k = DeserializeInt(reader);
            T v = new T();
            v.Load(reader);
            ret.Add(k, v);
        }
        return ret;
    }

    #endregion

    #region Hash Sets

    public static void SerializeStringHashSet(BinaryWriter writer, HashSet<string> x)
    {
        SerializeInt(writer, x.Count);
        foreach (string str in x)
            SerializeString(writer, str);
    }

    public static HashSet<string> DeserializeStringHashSet(BinaryReader reader)
    {
        int num = DeserializeInt(reader);
        HashSet<string> ret = new HashSet<string>();
        for (int i = 0; i < num; ++i)
        {
            string s = DeserializeString(reader);
            // Add ignores a repeated string rather than throwing, so a duplicate in the stream
            // yields a smaller set.
            ret.Add(s);
        }
        return ret;
    }

    public static void SerializeIntHashSet(BinaryWriter writer, HashSet<int> x)
    {
        SerializeInt(writer, x.Count);
        foreach (int integer in x)
            SerializeInt(writer, integer);
    }

    public static HashSet<int> DeserializeIntHashSet(BinaryReader reader)
    {
        int num = DeserializeInt(reader);
        HashSet<int> ret = new HashSet<int>();
        for (int i = 0; i < num; ++i)
        {
            int s = DeserializeInt(reader);
            ret.Add(s);
        }
        return ret;
    }

    /// <summary>
    /// Nested layout: outer count, then for each key the string and the inner set's own count and
    /// members. Example: {"a": {"x"}} is written as 1, "a", 1, "x".
    /// </summary>
    public static void SerializeStringStringHashSetDict(BinaryWriter writer, Dictionary<string, HashSet<string>> x)
    {
        SerializeInt(writer, x.Count);
        foreach (KeyValuePair<string, HashSet<string>> pair in x)
        {
            SerializeString(writer, pair.Key);
            SerializeStringHashSet(writer, pair.Value);
        }
    }

    public static Dictionary<string, HashSet<string>> DeserializeStringStringHashSetDict(BinaryReader reader)
    {
        int num = DeserializeInt(reader);
        Dictionary<string, HashSet<string>> ret = new Dictionary<string, HashSet<string>>();
        for (int i = 0; i < num; ++i)
        {
            string k = DeserializeString(reader);
            HashSet<string> v = DeserializeStringHashSet(reader);
            ret.Add(k, v);
        }
        return ret;
    }

    #endregion

    /// <summary>
    /// The version is stored before the checks, so loadedVersion holds the read value even when an
    /// exception follows. Example: current 3, min 1, max 2 throws with message "3&gt; 2 in class"
    /// plus the name.
    /// </summary>
    protected void CheckVersion(int current, int min, int max, string friendlyName)
    {
        loadedVersion = current;
        if (current < min)
            throw new VersionSerializationException(current + "< " + min + " in class " + friendlyName);
        if (current > max)
            throw new VersionSerializationException(current + "> " + max + " in class " + friendlyName);
    }

    /// <summary>
    /// Save and Load of each subclass must write and read the same fields in the same order.
    /// </summary>
    public abstract void Save(BinaryWriter s);

    public abstract void Load(BinaryReader s);
}
