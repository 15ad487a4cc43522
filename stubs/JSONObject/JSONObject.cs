// Stand-in for the JSONObject library the lobby uses: a JSON object or array whose parsing and
// printing are handed on to System.Text.Json.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

public class JSONObject
{
	private readonly JsonNode _node;

	public JSONObject()
	{
		_node = new JsonObject();
	}

	/// <summary>Parses JSON text; throws JsonException when it is not JSON.</summary>
	public JSONObject(string json)
	{
		_node = JsonNode.Parse(json);
	}

	private JSONObject(JsonNode node)
	{
		_node = node;
	}

	/// <summary>Fields of an object, elements of an array, 0 otherwise.</summary>
	public int Count
	{
		get
		{
			if (_node is JsonObject obj)
			{
				return obj.Count;
			}
			return _node is JsonArray array ? array.Count : 0;
		}
	}

	public JSONObject this[int index]
	{
		get { return Wrap(_node is JsonArray array ? array[index] : null); }
	}

	public void AddField(string name, string val) { Set(name, JsonValue.Create(val)); }
	public void AddField(string name, int val) { Set(name, JsonValue.Create(val)); }

	/// <summary>The field's value, or null when there is no such field.</summary>
	public JSONObject GetField(string name)
	{
		JsonNode node = null;
		(_node as JsonObject)?.TryGetPropertyValue(name, out node);
		return Wrap(node);
	}

	public bool GetField(ref string field, string name)
	{
		JsonNode node = Value(name, JsonValueKind.String);
		if (node != null)
		{
			field = node.GetValue<string>();
		}
		return node != null;
	}

	public bool GetField(ref int field, string name)
	{
		double val = field;
		bool found = GetField(ref val, name);
		field = (int)val;
		return found;
	}

	public bool GetField(ref double field, string name)
	{
		JsonNode node = Value(name, JsonValueKind.Number);
		if (node != null)
		{
			field = double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture);
		}
		return node != null;
	}

	public bool GetField(ref bool field, string name)
	{
		JsonNode node = Value(name, JsonValueKind.True) ?? Value(name, JsonValueKind.False);
		if (node != null)
		{
			field = node.GetValueKind() == JsonValueKind.True;
		}
		return node != null;
	}

	public override string ToString()
	{
		return _node.ToJsonString();
	}

	private void Set(string name, JsonNode value)
	{
		((JsonObject)_node)[name] = value;
	}

	private JsonNode Value(string name, JsonValueKind kind)
	{
		JsonNode node = GetField(name)?._node;
		return node != null && node.GetValueKind() == kind ? node : null;
	}

	private static JSONObject Wrap(JsonNode node)
	{
		return node == null ? null : new JSONObject(node);
	}
}
