// A replacement for LitJson, which NuGet doesn't serve: only the members the game calls,
// handing the work to Newtonsoft.Json.
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LitJson
{
    /// <summary>A parsed JSON value: objects by key, arrays by foreach.</summary>
    public class JsonData : IEnumerable
    {
        private readonly JToken token;

        internal JsonData(JToken token)
        {
            this.token = token;
        }

        public JsonData this[string propName]
        {
            get
            {
                JToken value = token[propName];
                if (value == null) throw new System.Collections.Generic.KeyNotFoundException(propName);
                return new JsonData(value);
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (JToken item in token)
            {
                yield return new JsonData(item);
            }
        }

        /// <summary>
        /// For an object or array, this gives compact JSON text, and a bool prints as true; LitJson
        /// gives "JsonData object", "JsonData array" and True.
        /// </summary>
        public override string ToString()
        {
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }
    }

    /// <summary>Maps JSON to objects and back: public fields and properties, private setters too.</summary>
    public static class JsonMapper
    {
        private class Resolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member is PropertyInfo info && info.GetSetMethod(true) != null)
                {
                    property.Writable = true;
                }
                return property;
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new Resolver() };

        public static JsonData ToObject(string json)
        {
            return new JsonData(JToken.Parse(json));
        }

        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }
    }
}
