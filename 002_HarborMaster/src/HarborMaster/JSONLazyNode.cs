/*
 * Builds a placeholder JSON node for a path that does not exist yet. It remembers its parent and,
 * optionally, its key. Writing to it, or reading a typed value or container from it, creates the
 * real node and adds it to the parent. Through chained placeholders this builds every missing
 * level at once.
 */
using SimpleJSON;

namespace HarborMaster
{
	internal sealed class JSONLazyNode : JSONNode
	{
		/// <summary>
		/// Cleared by Set once the real node is attached. A second write through the same
		/// placeholder finds no parent.
		/// </summary>
		private JSONNode parent;

		private string key;

		public JSONLazyNode(JSONNode parentNode)
		{
			parent = parentNode;
			key = null;
		}

		public JSONLazyNode(JSONNode parentNode, string nodeKey)
		{
			parent = parentNode;
			this.key = nodeKey;
		}

		private void Set(JSONNode value)
		{
			// A null key means this placeholder came from an int index, so the value is appended
			// to the parent instead of stored under a name.
			if (key == null)
			{
				parent.Add(value);
			}
			else
			{
				parent.Add(key, value);
			}
			parent = null;
		}

		public override JSONNode this[int index]
		{
			get
			{
				// Reading never creates anything. Each read returns a fresh child placeholder, and
				// the index is ignored.
				return new JSONLazyNode(this);
			}
			set
			{
				// Writing wraps the value in a new array and attaches it here. For a placeholder
				// with key "a", node[0] = v adds [v] to the parent under "a".
				JSONArray jSONArray = new JSONArray();
				jSONArray.Add(value);
				this.Set(jSONArray);
			}
		}

		public override JSONNode this[string childKey]
		{
			get
			{
				return new JSONLazyNode(this, childKey);
			}
			set
			{
				JSONClass jSONClass = new JSONClass();
				jSONClass.Add(childKey, value);
				// For example, with key "a", node["b"] = v adds {"b": v} to the parent under "a".
				// If that parent is also a placeholder, its own Add attaches it further up.
				this.Set(jSONClass);
			}
		}

		public override void Add(JSONNode item)
		{
			JSONArray jSONArray = new JSONArray();
			jSONArray.Add(item);
			this.Set(jSONArray);
		}

		public override void Add(string childKey, JSONNode item)
		{
			JSONClass jSONClass = new JSONClass();
			jSONClass.Add(childKey, item);
			this.Set(jSONClass);
		}

		public override bool Equals(object other)
		{
			// Compares equal to null, so ordinary null checks treat a placeholder as a missing
			// value. Otherwise only the same instance is equal.
			if (other == null)
			{
				return true;
			}
			return object.ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return string.Empty;
		}

		public override string ToString(string prefix)
		{
			return string.Empty;
		}

		public override int AsInt
		{
			get
			{
				// Reading a typed value also stores the default in the parent, here 0, and returns
				// that default.
				JSONData jSONData = new JSONData(0);
				this.Set(jSONData);
				return 0;
			}
			set
			{
				JSONData jSONData = new JSONData(value);
				this.Set(jSONData);
			}
		}

		public override float AsFloat
		{
			get
			{
				JSONData jSONData = new JSONData(0f);
				this.Set(jSONData);
				return 0f;
			}
			set
			{
				JSONData jSONData = new JSONData(value);
				this.Set(jSONData);
			}
		}

		public override double AsDouble
		{
			get
			{
				JSONData jSONData = new JSONData(0.0);
				this.Set(jSONData);
				return 0.0;
			}
			set
			{
				JSONData jSONData = new JSONData(value);
				this.Set(jSONData);
			}
		}

		public override bool AsBool
		{
			get
			{
				JSONData jSONData = new JSONData(false);
				this.Set(jSONData);
				return false;
			}
			set
			{
				JSONData jSONData = new JSONData(value);
				this.Set(jSONData);
			}
		}

		public override JSONArray AsArray
		{
			get
			{
				// Returns the new container just attached, so callers can fill it directly.
				JSONArray jSONArray = new JSONArray();
				this.Set(jSONArray);
				return jSONArray;
			}
		}

		public override JSONClass AsObject
		{
			get
			{
				JSONClass jSONClass = new JSONClass();
				this.Set(jSONClass);
				return jSONClass;
			}
		}

		public static bool operator ==(JSONLazyNode node, object other)
		{
			// Same rule as Equals: node == null is true for any placeholder.
			if (other == null)
			{
				return true;
			}
			return object.ReferenceEquals(node, other);
		}

		public static bool operator !=(JSONLazyNode node, object other)
		{
			return !(node == other);
		}
	}
}
