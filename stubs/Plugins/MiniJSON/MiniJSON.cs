// A small replacement of the MiniJSON plug-in (MiniJSON and MiniJsonExtensions), not its code: only the
// members that the program calls. Real JSON both ways, handed on to LitJson. Decoding gives Hashtable
// for an object, ArrayList for an array, double for a number, string, bool or null, and null for text
// that is not JSON; encoding writes a whole number without a fraction ("5500", not "5500.0").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

public static class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (json == null) return null;
        try { return FromData(JsonMapper.ToObject(json)); }
        catch (Exception) { return null; }
    }

    public static string jsonEncode(object json)
    {
        var w = new JsonWriter();
        if (json is IEnumerable && !(json is string)) { Write(w, json); return w.ToString(); }
        w.WriteArrayStart(); Write(w, json); w.WriteArrayEnd(); // LitJson writes a lone value only inside an array
        var s = w.ToString();
        return s.Substring(1, s.Length - 2);
    }

    static object FromData(JsonData d)
    {
        if (d == null) return null;
        if (d.IsObject)
        {
            var h = new Hashtable();
            foreach (var key in d.Keys) h[key] = FromData(d[key]);
            return h;
        }
        if (d.IsArray)
        {
            var a = new ArrayList();
            for (int i = 0; i < d.Count; i++) a.Add(FromData(d[i]));
            return a;
        }
        if (d.IsString) return (string)d;
        if (d.IsBoolean) return (bool)d;
        if (d.IsInt) return (double)(int)d;
        if (d.IsLong) return (double)(long)d;
        if (d.IsDouble) return (double)d;
        return null;
    }

    static void Write(JsonWriter w, object v)
    {
        switch (v)
        {
            case null: w.Write((string)null); break;
            case string s: w.Write(s); break;
            case char c: w.Write(c.ToString()); break;
            case bool b: w.Write(b); break;
            case IDictionary dict:
                w.WriteObjectStart();
                foreach (DictionaryEntry e in dict) { w.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture)); Write(w, e.Value); }
                w.WriteObjectEnd();
                break;
            case IEnumerable list:
                w.WriteArrayStart();
                foreach (var item in list) Write(w, item);
                w.WriteArrayEnd();
                break;
            case float f: WriteNumber(w, double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)); break;
            case ulong u: w.Write(u); break;
            case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.Decimal:
                WriteNumber(w, Convert.ToDouble(n, CultureInfo.InvariantCulture));
                break;
            default: w.Write(v.ToString()); break;
        }
    }

    static void WriteNumber(JsonWriter w, double d)
    {
        if (Math.Floor(d) == d && Math.Abs(d) < 9e15) w.Write((long)d); else w.Write(d);
    }
}

public static class MiniJsonExtensions
{
    public static string toJson(this Hashtable obj) => MiniJSON.jsonEncode(obj);
    public static string toJson(this Dictionary<string, string> obj) => MiniJSON.jsonEncode(obj);
}
