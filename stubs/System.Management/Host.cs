// Stand-in for the host the program manages: Windows' WMI service with the multipath driver and its DSM,
// which can't run here. Each host is a data file, hosts/NAME.xml beside this assembly (hosts/local.xml for
// the local machine); a name with no file is an unreachable host. Its instances answer WQL queries, and
// Put and the driver's methods change them for the rest of the process. Performance counters grow with a
// clock at the per-second rate their file gives.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace System.Management
{
	internal class Host
	{
		private static Dictionary<string, Host> hosts = new Dictionary<string, Host>(StringComparer.OrdinalIgnoreCase);
		private static Stopwatch clock = Stopwatch.StartNew();
		private static Regex wql = new Regex(@"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(\w+)\s*=\s*'((?:[^'\\]|\\.)*)')?\s*$", RegexOptions.IgnoreCase);

		private Dictionary<string, List<ManagementObject>> namespaces = new Dictionary<string, List<ManagementObject>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// A counter that grows by Rate each second of the clock, read as a value of Type.
		/// </summary>
		private class Counter
		{
			public double Rate;
			public Type Type;
		}

		private Host(string file)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			foreach (XmlElement ns in doc.DocumentElement.SelectNodes("namespace"))
			{
				List<ManagementObject> objects = new List<ManagementObject>();
				foreach (XmlElement o in ns.SelectNodes("object"))
				{
					objects.Add((ManagementObject)Load(o, true));
				}
				namespaces[ns.GetAttribute("name")] = objects;
			}
		}

		private static Host Open(string server)
		{
			lock (hosts)
			{
				string name = server.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase) ? "local" : server;
				Host host;
				if (!hosts.TryGetValue(name, out host))
				{
					string folder = Path.GetDirectoryName(new Uri(typeof(Host).Assembly.CodeBase).LocalPath);
					string file = Path.Combine(Path.Combine(folder, "hosts"), name + ".xml");
					host = File.Exists(file) ? new Host(file) : null;
					hosts[name] = host;
				}
				if (host == null)
				{
					throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
				}
				return host;
			}
		}

		/// <summary>
		/// Answers "select * from CLASS", optionally with "where PROPERTY = 'text'" (WQL escapes undone,
		/// compared without case), with copies of the matching instances.
		/// </summary>
		internal static ManagementBaseObject[] Query(string server, string ns, string query)
		{
			Host host = Open(server);
			Match m = wql.Match(query);
			if (!m.Success)
			{
				throw new InvalidOperationException("Invalid query: " + query);
			}
			lock (host)
			{
				List<ManagementObject> objects;
				if (!host.namespaces.TryGetValue(ns, out objects))
				{
					throw new InvalidOperationException("Invalid namespace: " + ns);
				}
				string className = m.Groups[1].Value;
				List<ManagementObject> found = objects.FindAll(o => o.className.Equals(className, StringComparison.OrdinalIgnoreCase));
				if (found.Count == 0)
				{
					throw new InvalidOperationException("Invalid class: " + className);
				}
				if (m.Groups[2].Success)
				{
					string property = m.Groups[2].Value;
					string text = Regex.Replace(m.Groups[3].Value, @"\\(.)", "$1");
					found = found.FindAll(o => text.Equals(Convert.ToString(o[property], CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase));
				}
				double seconds = clock.Elapsed.TotalSeconds;
				return found.ConvertAll(o => host.Copy(o, seconds)).ToArray();
			}
		}

		internal ManagementBaseObject[] Related(ManagementObject o, string relatedClass)
		{
			lock (this)
			{
				double seconds = clock.Elapsed.TotalSeconds;
				return o.source.related.FindAll(r => r.className.Equals(relatedClass, StringComparison.OrdinalIgnoreCase))
					.ConvertAll(r => Copy(r, seconds)).ToArray();
			}
		}

		internal void Put(ManagementObject o)
		{
			lock (this)
			{
				foreach (KeyValuePair<string, object> p in o.properties)
				{
					o.source.properties[p.Key] = p.Value;
				}
			}
		}

		/// <summary>
		/// The driver's methods. Each changes the instances that carry what it sets: the path with that
		/// SCSI address, the drive with that serial number, or the auto-balance configuration.
		/// </summary>
		internal object Invoke(string method, object[] args)
		{
			lock (this)
			{
				List<ManagementObject> all = new List<ManagementObject>();
				foreach (List<ManagementObject> objects in namespaces.Values)
				{
					all.AddRange(objects);
				}
				List<ManagementObject> drives = all.FindAll(o => o.properties.ContainsKey("Paths"));
				switch (method)
				{
					case "SetPreferredPath":
						foreach (ManagementObject drive in drives)
						{
							ManagementBaseObject[] paths = (ManagementBaseObject[])drive["Paths"];
							ManagementBaseObject chosen = Array.Find(paths, p => Text(p["Port"]) == Text(args[0]) && Text(p["Bus"]) == Text(args[1])
								&& Text(p["Target"]) == Text(args[2]) && Text(p["Lun"]) == Text(args[3]));
							if (chosen != null)
							{
								foreach (ManagementBaseObject p in paths)
								{
									Set(p, "PreferredPath", p == chosen ? 1 : 0);
								}
								return null;
							}
						}
						throw new InvalidOperationException("No path at " + string.Join(":", Array.ConvertAll(args, Text)));
					case "SetPathSelectionPolicyForSingleLd":
						// An instance name carries the serial number as the hex codes of its characters,
						// between its last '&' and its last '_'.
						StringBuilder code = new StringBuilder("&");
						foreach (char c in (string)args[1])
						{
							code.Append(((int)c).ToString("X2"));
						}
						code.Append("_");
						ManagementObject ld = drives.Find(o => ((string)o["InstanceName"]).Contains(code.ToString()));
						if (ld == null)
						{
							throw new InvalidOperationException("No drive with serial number " + args[1]);
						}
						Set(ld, "PathSelectionPolicy", args[0]);
						return null;
					case "SetAutoBalanceEnabled":
						return SetAll(all, "AutoBalanceEnabled", args[0]);
					case "SetInitialRebalanceInterval":
						return SetAll(all, "InitialRebalanceInterval", args[0]);
					case "SetRebalanceInterval":
						return SetAll(all, "RebalanceInterval", args[0]);
				}
				throw new InvalidOperationException("Invalid method: " + method);
			}
		}

		private static string Text(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Stores the value with the type the property already has.
		/// </summary>
		private static void Set(ManagementBaseObject o, string property, object value)
		{
			o[property] = Convert.ChangeType(value, o[property].GetType(), CultureInfo.InvariantCulture);
		}

		private static object SetAll(List<ManagementObject> all, string property, object value)
		{
			List<ManagementObject> holders = all.FindAll(o => o.properties.ContainsKey(property));
			if (holders.Count == 0)
			{
				throw new InvalidOperationException("Not found: " + property);
			}
			holders.ForEach(o => Set(o, property, value));
			return null;
		}

		/// <summary>
		/// A copy of an instance, with its counters read at the given second of the clock.
		/// </summary>
		private ManagementBaseObject Copy(ManagementBaseObject o, double seconds)
		{
			ManagementBaseObject copy;
			ManagementObject instance = o as ManagementObject;
			if (instance != null)
			{
				copy = new ManagementObject { host = this, source = instance };
			}
			else
			{
				copy = new ManagementBaseObject();
			}
			copy.className = o.className;
			foreach (KeyValuePair<string, object> p in o.properties)
			{
				object value = p.Value;
				Counter counter = value as Counter;
				if (counter != null)
				{
					value = Convert.ChangeType(Math.Floor(counter.Rate * seconds), counter.Type, CultureInfo.InvariantCulture);
				}
				else if (value is ManagementBaseObject)
				{
					value = Copy((ManagementBaseObject)value, seconds);
				}
				else if (value is ManagementBaseObject[])
				{
					value = Array.ConvertAll((ManagementBaseObject[])value, e => Copy(e, seconds));
				}
				copy.properties[p.Key] = value;
			}
			return copy;
		}

		/// <summary>
		/// Reads an object element: its property elements, typed by their type attribute (a System type
		/// name, "object" or "object[]" for embedded objects, text when absent; a rate makes it a counter),
		/// and its related objects.
		/// </summary>
		private ManagementBaseObject Load(XmlElement e, bool instance)
		{
			ManagementBaseObject o = instance ? new ManagementObject { host = this } : new ManagementBaseObject();
			o.className = e.GetAttribute("class");
			foreach (XmlElement p in e.SelectNodes("property"))
			{
				string type = p.GetAttribute("type");
				object value;
				if (p.HasAttribute("rate"))
				{
					value = new Counter { Rate = double.Parse(p.GetAttribute("rate"), CultureInfo.InvariantCulture), Type = Type.GetType("System." + type) };
				}
				else if (type == "object")
				{
					value = Load((XmlElement)p.SelectSingleNode("object"), false);
				}
				else if (type == "object[]")
				{
					List<ManagementBaseObject> items = new List<ManagementBaseObject>();
					foreach (XmlElement item in p.SelectNodes("object"))
					{
						items.Add(Load(item, false));
					}
					value = items.ToArray();
				}
				else if (type == "")
				{
					value = p.InnerText;
				}
				else
				{
					value = Convert.ChangeType(p.InnerText, Type.GetType("System." + type), CultureInfo.InvariantCulture);
				}
				o.properties[p.GetAttribute("name")] = value;
			}
			foreach (XmlElement r in e.SelectNodes("related/object"))
			{
				((ManagementObject)o).related.Add((ManagementObject)Load(r, true));
			}
			return o;
		}
	}
}
