/*
 * Converts setting values to LitJson data and back. ToJsonByClass chooses a form from the value's
 * runtime type, and ToInstanDataByInfo needs the target type to read that same form back, so the
 * two must agree on the keys r, g, b, a and x, y, z.
 */
using System;
using LitJson;
using UnityEngine;

namespace NDVLab.LabFramework
{
    /// <summary>
    /// Turns setting values into JSON and back: numbers, booleans, strings and enums (by their number)
    /// as themselves, colours as {r,g,b,a} and vectors as {x,y[,z]}. A value of any other type gives
    /// empty JSON.
    /// </summary>
    public static class JsonHelper
    {
        public static JsonData ToJsonByClass(object value)
        {
            switch (value)
            {
                case bool b: return new JsonData(b);
                case int i: return new JsonData(i);
                // LitJson data keeps no float kind, so the value is widened to double; reading it
                // back goes through AsFloat.
                case float f: return new JsonData((double)f);
                case double d: return new JsonData(d);
                case string s: return new JsonData(s);
                // Enums are stored by their underlying number. Renumbering a member changes what
                // saved data reads back as, but renaming it does not.
                case Enum e: return new JsonData(Convert.ToInt32(e));
                case Color c: return Members(("r", c.r), ("g", c.g), ("b", c.b), ("a", c.a));
                case Vector2 v: return Members(("x", v.x), ("y", v.y));
                case Vector3 v: return Members(("x", v.x), ("y", v.y), ("z", v.z));
                default: return new JsonData();
            }
        }

        public static object ToInstanDataByInfo(JsonData data, Type type)
        {
            if (type == typeof(Color)) return new Color(data["r"].AsFloat, data["g"].AsFloat, data["b"].AsFloat, data["a"].AsFloat);
            if (type == typeof(Vector2)) return new Vector2(data["x"].AsFloat, data["y"].AsFloat);
            if (type == typeof(Vector3)) return new Vector3(data["x"].AsFloat, data["y"].AsFloat, data["z"].AsFloat);
            // Enum.ToObject accepts any number, so a stored number with no matching member still
            // comes back as a value of that enum.
            if (type.IsEnum) return Enum.ToObject(type, data.AsInt);
            if (type == typeof(bool)) return data.AsBool;
            if (type == typeof(string)) return data.AsString;
            // Every other type is read as a float and then converted, so an int saved as 3 comes
            // back as 3.
            return Convert.ChangeType(data.AsFloat, type);
        }

        private static JsonData Members(params (string name, float value)[] members)
        {
            // Each name becomes a key that holds its float, in the order given.
            var data = new JsonData();
            foreach (var member in members)
            {
                data[member.name] = new JsonData(member.value);
            }
            return data;
        }
    }
}
