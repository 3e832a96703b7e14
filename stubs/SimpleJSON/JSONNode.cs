// Stands in for the SimpleJSON plug-in's JSONNode, handing the JSON work on to Newtonsoft.Json's JToken.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public class JSONNode
	{
		JToken token;

		JSONNode(JToken token) { this.token = token; }

		// Strings stay strings: no date guessing.
		public static JSONNode Parse(string aJSON)
		{
			using (var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
				return new JSONNode(JToken.ReadFrom(reader));
		}

		// null when the node is not an object or has no such key.
		public JSONNode this[string aKey] =>
			token is JObject o && o.TryGetValue(aKey, out var child) ? new JSONNode(child) : null;

		// A value's text (a string unquoted); empty for an object or array. Setting it writes into the tree.
		public string Value
		{
			get => token is JValue ? (token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None)) : "";
			set
			{
				if (token is JValue v) { v.Value = value; return; }
				var replacement = new JValue(value);
				token.Replace(replacement);
				token = replacement;
			}
		}

		// An object's values or an array's items, in order.
		public IEnumerable<JSONNode> Children =>
			(token is JObject o ? o.PropertyValues() : token is JArray a ? a : Enumerable.Empty<JToken>()).Select(t => new JSONNode(t));

		public override string ToString() => token.ToString(Formatting.None);
	}
}
