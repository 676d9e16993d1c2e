// Stand-in for SimpleJSON: JSON.Parse and the node members the game reads, handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return new JSONNode(null);
            using (var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
            {
                return JSONNode.Wrap(JToken.ReadFrom(reader));
            }
        }
    }

    /// <summary>A missing key or index gives a node whose Value is "" and which equals null, as in SimpleJSON.</summary>
    public class JSONNode
    {
        internal readonly JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        internal static JSONNode Wrap(JToken token) => token is JArray ? new JSONArray(token) : new JSONNode(token);

        public JSONNode this[string aKey] => Wrap((token as JObject)?[aKey]);

        public JSONNode this[int aIndex]
        {
            get
            {
                var array = token as JArray;
                return Wrap(array != null && aIndex >= 0 && aIndex < array.Count ? array[aIndex] : null);
            }
        }

        public int Count => token is JContainer c ? c.Count : 0;

        public IEnumerable<string> Keys => (token as JObject)?.Properties().Select(p => p.Name) ?? Enumerable.Empty<string>();

        public string Value
        {
            get
            {
                var value = token as JValue;
                if (value == null) return "";
                switch (value.Type)
                {
                    case JTokenType.Null: return "null";
                    case JTokenType.Boolean: return (bool)value.Value ? "true" : "false";
                    default: return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                }
            }
        }

        public JSONArray AsArray => token == null ? new JSONArray(new JArray()) : this as JSONArray;

        /// <summary>
        /// A missing key gives "" and a JSON null gives "null" in this stub, because only a null
        /// reference converts to null; SimpleJSON's conversion tests with its own == instead, so
        /// both of those nodes convert to null there.
        /// </summary>
        public static implicit operator string(JSONNode d) => ReferenceEquals(d, null) ? null : d.Value;

        public static implicit operator int(JSONNode d) =>
            double.TryParse(d.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? (int)v : 0;

        public static bool operator ==(JSONNode a, object b) =>
            ReferenceEquals(a, b) || (b == null && (ReferenceEquals(a, null) || a.token is null || a.token.Type == JTokenType.Null));

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj) => ReferenceEquals(this, obj);

        public override int GetHashCode() => base.GetHashCode();
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JToken token) : base(token) { }
    }
}
