// Stand-in for the MiniJSON helper bundled with ShareSDK: encoding handed on to LitJson.
using System.Collections;
using LitJson;

public class MiniJSON
{
    public static string jsonEncode(object json)
    {
        return JsonMapper.ToJson(ToData(json));
    }

    // Hashtables and lists become JsonData objects/arrays (any key type); other values as LitJson writes them.
    static object ToData(object o)
    {
        var map = o as IDictionary;
        if (map != null)
        {
            var d = new JsonData(); d.SetJsonType(JsonType.Object);
            foreach (DictionaryEntry e in map) d[e.Key.ToString()] = Wrap(ToData(e.Value));
            return d;
        }
        var list = o as IList;
        if (list != null && !(o is byte[]))
        {
            var d = new JsonData(); d.SetJsonType(JsonType.Array);
            foreach (var e in list) d.Add(Wrap(ToData(e)));
            return d;
        }
        return o;
    }

    static JsonData Wrap(object o)
    {
        if (o == null || o is JsonData) return (JsonData)o;
        if (o is string || o is bool || o is int || o is long || o is double) return new JsonData(o);
        if (o is float) return new JsonData((double)(float)o);
        return JsonMapper.ToObject(JsonMapper.ToJson(o));
    }
}
