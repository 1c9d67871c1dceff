// Stand-in for System.Printing (LocalPrintServer, PrintQueue, PrintSystemJobInfo): a print queue
// is a CUPS queue and its jobs are the queue's CUPS jobs; printing = processing, Cancel cancels
// the CUPS job. Mono has no System.Printing. Only the members that the program calls.
namespace System.Printing
{
    using System.Collections;
    using System.Collections.Generic;
    using WinHost;

    public class LocalPrintServer
    {
        public PrintQueue GetPrintQueue(string printQueueName)
        {
            return new PrintQueue(printQueueName);
        }
    }

    public class PrintQueue
    {
        private readonly string name;

        internal PrintQueue(string name)
        {
            this.name = name;
        }

        public PrintJobInfoCollection GetPrintJobInfoCollection()
        {
            var jobs = new List<PrintSystemJobInfo>();
            foreach (var job in Cups.Jobs(name, false))
            {
                jobs.Add(new PrintSystemJobInfo(name, job.Key, job.Value));
            }
            return new PrintJobInfoCollection(jobs);
        }

        public void Refresh()
        {
        }
    }

    public class PrintJobInfoCollection : IEnumerable<PrintSystemJobInfo>
    {
        private readonly List<PrintSystemJobInfo> jobs;

        internal PrintJobInfoCollection(List<PrintSystemJobInfo> jobs)
        {
            this.jobs = jobs;
        }

        public IEnumerator<PrintSystemJobInfo> GetEnumerator()
        {
            return jobs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return jobs.GetEnumerator();
        }
    }

    public class PrintSystemJobInfo
    {
        private readonly string queue;
        private readonly int id;
        private int state;

        internal PrintSystemJobInfo(string queue, int id, int state)
        {
            this.queue = queue;
            this.id = id;
            this.state = state;
        }

        public bool IsPrinting
        {
            get { return state == Cups.Processing; }
        }

        public bool IsCompleted
        {
            get { return state == Cups.Completed; }
        }

        public bool IsPrinted
        {
            get { return state == Cups.Completed; }
        }

        public bool IsDeleted
        {
            get { return state == Cups.Canceled || state == Cups.Aborted; }
        }

        public void Cancel()
        {
            Cups.cupsCancelJob(queue, id);
        }

        /// <summary>Reads the job's state again; a job that CUPS no longer keeps counts as deleted.</summary>
        public void Refresh()
        {
            state = Cups.Canceled;
            foreach (var job in Cups.Jobs(queue, true))
            {
                if (job.Key == id)
                {
                    state = job.Value;
                }
            }
        }
    }
}
