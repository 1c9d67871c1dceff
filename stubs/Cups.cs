// Part of the stand-ins for the Windows host: what they ask of the CUPS scheduler, through
// Debian's libcups (which honours CUPS_SERVER). Not a Windows part itself.
namespace WinHost
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Here -1 asks libcups for every job it keeps and 0 for the active ones only; the 0 before it
    /// takes every user's jobs, not just this user's.
    /// </summary>
    internal static class Cups
    {
        private const string Lib = "libcups.so.2";

        public const int Processing = 5, Canceled = 7, Aborted = 8, Completed = 9;

        [StructLayout(LayoutKind.Sequential)]
        private struct cups_dest_t
        {
            public IntPtr name, instance;
            public int is_default, num_options;
            public IntPtr options;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct cups_job_t
        {
            public int id;
            public IntPtr dest, title, user, format;
            public int state, size, priority;
            public long completed_time, creation_time, processing_time;
        }

        [DllImport(Lib)] private static extern void cupsSetServer(IntPtr server);
        [DllImport(Lib)] private static extern IntPtr cupsServer();
        [DllImport(Lib)] private static extern int ippPort();
        [DllImport(Lib)] private static extern IntPtr httpConnect2(IntPtr host, int port, IntPtr addrlist, int family, int encryption, int blocking, int msec, IntPtr cancel);
        [DllImport(Lib)] private static extern void httpClose(IntPtr http);
        [DllImport(Lib)] private static extern int cupsGetDests(out IntPtr dests);
        [DllImport(Lib)] private static extern void cupsFreeDests(int num, IntPtr dests);
        [DllImport(Lib)] private static extern IntPtr cupsGetOption(string name, int num, IntPtr options);
        [DllImport(Lib)] private static extern int cupsGetJobs(out IntPtr jobs, string name, int myjobs, int whichjobs);
        [DllImport(Lib)] private static extern void cupsFreeJobs(int num, IntPtr jobs);
        [DllImport(Lib)] public static extern int cupsCancelJob(string name, int job_id);

        /// <summary>True while the scheduler accepts a connection.</summary>
        public static bool Answers()
        {
            cupsSetServer(IntPtr.Zero); // CUPS_SERVER as it is now, not as this thread first saw it
            IntPtr http = httpConnect2(cupsServer(), ippPort(), IntPtr.Zero, 0, 0, 1, 2000, IntPtr.Zero);
            if (http == IntPtr.Zero)
            {
                return false;
            }
            httpClose(http);
            return true;
        }

        /// <summary>Each queue's name and device URI.</summary>
        public static List<KeyValuePair<string, string>> Queues()
        {
            var list = new List<KeyValuePair<string, string>>();
            IntPtr dests;
            cupsSetServer(IntPtr.Zero);
            int n = cupsGetDests(out dests);
            for (int i = 0; i < n; i++)
            {
                var d = (cups_dest_t)Marshal.PtrToStructure(dests + i * Marshal.SizeOf(typeof(cups_dest_t)), typeof(cups_dest_t));
                string uri = Marshal.PtrToStringAnsi(cupsGetOption("device-uri", d.num_options, d.options));
                list.Add(new KeyValuePair<string, string>(Marshal.PtrToStringAnsi(d.name), uri));
            }
            cupsFreeDests(n, dests);
            return list;
        }

        /// <summary>The jobs of a queue as id and state: the active ones, or all that CUPS keeps.</summary>
        public static List<KeyValuePair<int, int>> Jobs(string queue, bool all)
        {
            var list = new List<KeyValuePair<int, int>>();
            IntPtr jobs;
            cupsSetServer(IntPtr.Zero);
            int n = cupsGetJobs(out jobs, queue, 0, all ? -1 : 0);
            for (int i = 0; i < n; i++)
            {
                var j = (cups_job_t)Marshal.PtrToStructure(jobs + i * Marshal.SizeOf(typeof(cups_job_t)), typeof(cups_job_t));
                list.Add(new KeyValuePair<int, int>(j.id, j.state));
            }
            cupsFreeJobs(n, jobs);
            return list;
        }
    }
}
