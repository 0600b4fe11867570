// Stand-in for System.Management (WMI) off Windows, where Mono implements none of it: only the client
// members the program calls. Every query is answered by the stand-in host in Host.cs.
using System;
using System.Collections.Generic;

namespace System.Management
{
	/// <summary>
	/// A path such as \\server; the namespace is set through NamespacePath.
	/// </summary>
	public class ManagementPath
	{
		internal string server;

		public ManagementPath(string path)
		{
			server = path.TrimStart('\\');
		}

		public string NamespacePath { get; set; }
	}

	public class ManagementScope
	{
		internal ManagementPath path;

		public ManagementScope(ManagementPath path)
		{
			this.path = path;
		}
	}

	public class ObjectQuery
	{
		internal string queryString;

		public ObjectQuery(string query)
		{
			queryString = query;
		}
	}

	public class ManagementObjectSearcher
	{
		private ManagementScope scope;
		private ObjectQuery query;

		public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
		{
			this.scope = scope;
			this.query = query;
		}

		/// <summary>
		/// Nothing is asked of the host until Count or the enumeration is first read, so an unreachable
		/// host or a missing class throws there, as WMI does.
		/// </summary>
		public ManagementObjectCollection Get()
		{
			string server = scope.path.server;
			string ns = scope.path.NamespacePath;
			string wql = query.queryString;
			return new ManagementObjectCollection(delegate { return Host.Query(server, ns, wql); });
		}
	}

	public class ManagementObjectCollection
	{
		private Func<ManagementBaseObject[]> run;
		private ManagementBaseObject[] results;

		internal ManagementObjectCollection(Func<ManagementBaseObject[]> run)
		{
			this.run = run;
		}

		private ManagementBaseObject[] Results
		{
			get
			{
				if (results == null)
				{
					results = run();
				}
				return results;
			}
		}

		public int Count
		{
			get { return Results.Length; }
		}

		public ManagementObjectEnumerator GetEnumerator()
		{
			return new ManagementObjectEnumerator(Results);
		}

		public class ManagementObjectEnumerator
		{
			private ManagementBaseObject[] items;
			private int index = -1;

			internal ManagementObjectEnumerator(ManagementBaseObject[] items)
			{
				this.items = items;
			}

			public bool MoveNext()
			{
				return ++index < items.Length;
			}

			public ManagementBaseObject Current
			{
				get { return items[index]; }
			}
		}
	}

	/// <summary>
	/// One instance, or an object embedded in one, with its typed property values.
	/// </summary>
	public class ManagementBaseObject
	{
		internal string className;
		internal Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public object this[string propertyName]
		{
			get
			{
				object value;
				if (!properties.TryGetValue(propertyName, out value))
				{
					throw new InvalidOperationException("Not found: " + className + "." + propertyName);
				}
				return value;
			}
			set
			{
				if (!properties.ContainsKey(propertyName))
				{
					throw new InvalidOperationException("Not found: " + className + "." + propertyName);
				}
				properties[propertyName] = value;
			}
		}
	}

	/// <summary>
	/// A copy of one of the host's instances: values set on it reach the host only through Put.
	/// </summary>
	public class ManagementObject : ManagementBaseObject
	{
		internal Host host;
		internal ManagementObject source;
		internal List<ManagementObject> related = new List<ManagementObject>();

		public void Put()
		{
			host.Put(this);
		}

		public object InvokeMethod(string methodName, object[] args)
		{
			return host.Invoke(methodName, args);
		}

		public ManagementObjectCollection GetRelated(string relatedClass)
		{
			return new ManagementObjectCollection(delegate { return host.Related(this, relatedClass); });
		}
	}
}
