// Part of the stand-in for the product's backend server (stubs/Backend): the data it keeps.
using System.Collections.Concurrent;
using System.Threading;
using System.Text.Json.Nodes;

namespace Backend
{
    /// <summary>
    /// The data the stand-in keeps, in memory for the run.
    /// </summary>
    public class BackendStore
    {
        private readonly ConcurrentDictionary<string, AsyncJob> jobs = new ConcurrentDictionary<string, AsyncJob>();
        private int lastJobId;

        /// <summary>
        /// A new job, running, that /async/state reports until it is completed.
        /// </summary>
        public AsyncJob AddJob()
        {
            AsyncJob job = new AsyncJob { Id = Interlocked.Increment(ref lastJobId).ToString(), State = "running" };
            jobs[job.Id] = job;
            return job;
        }

        public AsyncJob FindJob(string id)
        {
            return jobs.TryGetValue(id, out AsyncJob job) ? job : null;
        }
    }

    /// <summary>
    /// A background job as /async/state sends it: state is running, finished or failed.
    /// </summary>
    public class AsyncJob
    {
        public string Id { get; set; }
        public string State { get; set; }
        public string StateDetail { get; set; }
        public JsonNode Result { get; set; }
        public bool Completed { get; set; }
    }
}
