// Stand-in for the members that the lab's fork of LitJson adds to JsonData, as extension members over
// the served LitJson package.
using System.Collections.Generic;
using System.Linq;

namespace LitJson
{
    public static class JsonDataExtensions
    {
        extension(JsonData data)
        {
            public string AsString => (string)data;
            public int AsInt => (int)data;
            public bool AsBool => (bool)data;

            /// <summary>Any JSON number as a float.</summary>
            public float AsFloat => data.IsInt ? (int)data : data.IsLong ? (long)data : (float)(double)data;

            /// <summary>The members of a JSON object, by name.</summary>
            public IDictionary<string, JsonData> Inst_object => data.Keys.ToDictionary(key => key, key => data[key]);

            /// <summary>True for data that holds nothing: no value yet, or an empty array or object.</summary>
            public bool IsEmpty() => data.GetJsonType() == JsonType.None || (data.IsArray || data.IsObject) && data.Count == 0;
        }
    }
}
