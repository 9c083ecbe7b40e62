// Stand-in for the SimpleJSON node type behind SIS DBManager.gameData: objects with string keys and int/string leaves.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SIS
{
	/// <summary>
	/// A JSON object or value. Reading a missing key of an object adds an empty node there, so
	/// <c>gameData["Currency"]["coins"].AsInt -= price</c> works on a fresh key. Every change is
	/// reported to the root's <see cref="Changed"/> handler (DBManager saves on it).
	/// </summary>
	public class JSONNode
	{
		readonly Dictionary<string, JSONNode> _children = new Dictionary<string, JSONNode>();
		string _value;
		JSONNode _parent;

		/// <summary>Raised on the root after any change below it.</summary>
		public event Action Changed;

		public JSONNode this[string key]
		{
			get
			{
				JSONNode child;
				if (!_children.TryGetValue(key, out child))
				{
					child = new JSONNode();
					child._parent = this;
					_children[key] = child;
				}
				return child;
			}
			set
			{
				value._parent = this;
				_children[key] = value;
				NotifyChanged();
			}
		}

		public int AsInt
		{
			get
			{
				int result;
				return int.TryParse(_value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
			}
			set
			{
				_value = value.ToString(CultureInfo.InvariantCulture);
				NotifyChanged();
			}
		}

		public string Value
		{
			get { return _value ?? string.Empty; }
			set
			{
				_value = value;
				NotifyChanged();
			}
		}

		public IEnumerable<string> Keys
		{
			get { return _children.Keys; }
		}

		public bool HasKey(string key)
		{
			return _children.ContainsKey(key);
		}

		void NotifyChanged()
		{
			JSONNode root = this;
			while (root._parent != null)
				root = root._parent;
			if (root.Changed != null)
				root.Changed();
		}

		public static JSONNode Parse(string json)
		{
			if (string.IsNullOrEmpty(json))
				return new JSONNode();
			return FromToken(JToken.Parse(json));
		}

		static JSONNode FromToken(JToken token)
		{
			JSONNode node = new JSONNode();
			JObject obj = token as JObject;
			if (obj != null)
			{
				foreach (JProperty property in obj.Properties())
				{
					JSONNode child = FromToken(property.Value);
					child._parent = node;
					node._children[property.Name] = child;
				}
			}
			else if (token.Type != JTokenType.Null)
			{
				node._value = Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
			}
			return node;
		}

		JToken ToToken()
		{
			if (_children.Count == 0 && _value != null)
			{
				int number;
				if (int.TryParse(_value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
					return new JValue(number);
				return new JValue(_value);
			}
			JObject obj = new JObject();
			foreach (KeyValuePair<string, JSONNode> pair in _children)
				obj[pair.Key] = pair.Value.ToToken();
			return obj;
		}

		public override string ToString()
		{
			return ToToken().ToString(Newtonsoft.Json.Formatting.None);
		}
	}
}
