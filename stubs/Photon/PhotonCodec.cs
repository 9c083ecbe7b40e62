// Stand-in for Photon PUN classic: the value serialisation Photon does on the wire, here as tagged JSON for the relay.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Each value goes as {"t": type, "v": value}. Like Photon, enums go as their int value and a type
/// it cannot send throws.
/// </summary>
internal static class PhotonCodec
{
    public static JToken Encode(object value)
    {
        if (value == null) return JValue.CreateNull();
        if (value is Enum) return Tag("i", new JValue(Convert.ToInt32(value)));
        if (value is string) return Tag("s", new JValue((string)value));
        if (value is bool) return Tag("o", new JValue((bool)value));
        if (value is byte) return Tag("y", new JValue((byte)value));
        if (value is int) return Tag("i", new JValue((int)value));
        if (value is long) return Tag("l", new JValue((long)value));
        if (value is float) return Tag("f", new JValue((double)(float)value));
        if (value is double) return Tag("d", new JValue((double)value));
        if (value is Vector2)
        {
            Vector2 v = (Vector2)value;
            return Tag("v2", new JArray((double)v.x, (double)v.y));
        }
        if (value is Vector3)
        {
            Vector3 v = (Vector3)value;
            return Tag("v3", new JArray((double)v.x, (double)v.y, (double)v.z));
        }
        if (value is Quaternion)
        {
            Quaternion q = (Quaternion)value;
            return Tag("q", new JArray((double)q.x, (double)q.y, (double)q.z, (double)q.w));
        }
        if (value is Hashtable) return Tag("h", EncodeTable((Hashtable)value));
        if (value is object[]) return Tag("a", EncodeArray((object[])value));
        // Photon itself also sends types such as short, byte arrays, other typed arrays and
        // dictionaries. This stub knows only the types above and throws for any other, short
        // included.
        throw new ArgumentException("Photon cannot serialize a value of type " + value.GetType().FullName);
    }

    public static object Decode(JToken token)
    {
        if (token == null || token.Type == JTokenType.Null) return null;
        JToken v = token["v"];
        switch ((string)token["t"])
        {
            case "s": return (string)v;
            case "o": return (bool)v;
            case "y": return (byte)v;
            case "i": return (int)v;
            case "l": return (long)v;
            case "f": return (float)(double)v;
            case "d": return (double)v;
            case "v2": return new Vector2((float)(double)v[0], (float)(double)v[1]);
            case "v3": return new Vector3((float)(double)v[0], (float)(double)v[1], (float)(double)v[2]);
            case "q": return new Quaternion((float)(double)v[0], (float)(double)v[1], (float)(double)v[2], (float)(double)v[3]);
            case "h": return DecodeTable(v);
            case "a": return DecodeArray(v);
        }
        throw new ArgumentException("Unknown Photon value " + token.ToString());
    }

    static JObject Tag(string type, JToken value)
    {
        return new JObject { { "t", type }, { "v", value } };
    }

    public static JObject EncodeTable(Hashtable table)
    {
        JObject result = new JObject();
        if (table == null) return result;
        foreach (KeyValuePair<object, object> pair in table)
        {
            // Keys are written as strings, so they all come back as strings. A byte or int key
            // such as 1 arrives as "1", where Photon keeps the key's type.
            result[pair.Key.ToString()] = Encode(pair.Value);
        }
        return result;
    }

    public static Hashtable DecodeTable(JToken token)
    {
        Hashtable result = new Hashtable();
        JObject obj = token as JObject;
        if (obj == null) return result;
        foreach (JProperty property in obj.Properties())
        {
            result[property.Name] = Decode(property.Value);
        }
        return result;
    }

    public static JArray EncodeArray(object[] values)
    {
        JArray result = new JArray();
        if (values == null) return result;
        foreach (object value in values)
        {
            result.Add(Encode(value));
        }
        return result;
    }

    public static object[] DecodeArray(JToken token)
    {
        JArray array = token as JArray;
        if (array == null) return null;
        object[] result = new object[array.Count];
        for (int i = 0; i < array.Count; i++)
        {
            result[i] = Decode(array[i]);
        }
        return result;
    }
}
