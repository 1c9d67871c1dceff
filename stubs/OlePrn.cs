// Stand-in for the OLE printer SNMP object (OLEPRNLib.SNMP / SNMPClass): an SNMPv1 GET through
// net-snmp's snmpget (Debian's package snmp). Integers come back as digits, strings without
// quotes, OIDs as dotted digits; no answer or an SNMP error throws. Only the members that the
// program calls.
namespace OLEPRNLib
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    public interface SNMP
    {
        void Open(string host, string community, int retry, int timeout);

        object Get(string oid);

        void Close();
    }

    public class SNMPClass : SNMP
    {
        private string host, community;
        private int retry, timeout;

        /// <summary>Keeps the agent's address, community, retries and timeout (ms); sends nothing.</summary>
        public void Open(string host, string community, int retry, int timeout)
        {
            this.host = host;
            this.community = community;
            this.retry = retry;
            this.timeout = timeout;
        }

        public object Get(string oid)
        {
            var info = new ProcessStartInfo("snmpget")
            {
                Arguments = string.Format(CultureInfo.InvariantCulture, "-v1 -c \"{0}\" -r {1} -t {2} -Ovn -Oe -Ot {3} {4}",
                    community, retry, timeout / 1000.0, host, oid),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            string output;
            using (Process p = Process.Start(info))
            {
                output = p.StandardOutput.ReadToEnd();
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                int colon = output.IndexOf(": ", StringComparison.Ordinal);
                if (p.ExitCode != 0 || colon < 0)
                {
                    throw new InvalidOperationException("SNMP GET " + oid + " failed: " + error.Trim());
                }
                string type = output.Substring(0, colon), value = output.Substring(colon + 2).Trim();
                switch (type)
                {
                    case "STRING":
                        return value.Length >= 2 && value[0] == '"' ? value.Substring(1, value.Length - 2) : value;
                    case "Hex-STRING":
                        return Encoding.UTF8.GetString(value.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(b => Convert.ToByte(b, 16)).ToArray());
                    case "OID":
                        return value.TrimStart('.');
                    default:
                        return value;
                }
            }
        }

        public void Close()
        {
        }
    }
}
