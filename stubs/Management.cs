// Stand-in for WMI (System.Management), of which the program asks Win32_OperatingSystem (Caption,
// from /etc/os-release) and Win32_TCPIPPrinterPort (one row per CUPS queue with a socket:// device
// URI: Name = the URI, HostAddress = its host). Mono's own System.Management throws
// NotImplementedException. Only the members that the program calls.
namespace System.Management
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using WinHost;

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal ManagementObject(params string[] nameValues)
        {
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                properties[nameValues[i]] = nameValues[i + 1];
            }
        }

        public object this[string propertyName]
        {
            // An unknown property name throws KeyNotFoundException here, where WMI throws a
            // ManagementException.
            get { return properties[propertyName]; }
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items = new List<ManagementObject>();

        internal ManagementObjectCollection(string className)
        {
            // Any class other than these two gives an empty collection here, where WMI throws a
            // ManagementException.
            if (className.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                string caption = "";
                foreach (string line in File.ReadAllLines("/etc/os-release"))
                {
                    if (line.StartsWith("PRETTY_NAME="))
                    {
                        caption = line.Substring(12).Trim('"');
                    }
                }
                items.Add(new ManagementObject("Caption", caption));
            }
            else if (className.Equals("Win32_TCPIPPrinterPort", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var queue in Cups.Queues())
                {
                    if (queue.Value != null && queue.Value.StartsWith("socket://"))
                    {
                        items.Add(new ManagementObject("Name", queue.Value, "HostAddress", new Uri(queue.Value).Host));
                    }
                }
            }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementClass : IDisposable
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(className);
        }

        public void Dispose()
        {
        }
    }

    public class ObjectQuery
    {
        public string QueryString { get; set; }
    }

    public class ManagementObjectSearcher
    {
        public ObjectQuery Query { get; } = new ObjectQuery();

        /// <summary>Runs a "SELECT * FROM class" query.</summary>
        public ManagementObjectCollection Get()
        {
            string[] words = Query.QueryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => w.Equals("FROM", StringComparison.OrdinalIgnoreCase));
            // Only the word after FROM is read, so a WHERE clause filters nothing here, unlike
            // WMI.
            return new ManagementObjectCollection(words[from + 1]);
        }
    }
}
