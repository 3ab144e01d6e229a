// Stand-in for a Jira server: a console program that serves the Jira REST API, the R4J and T4J
// app endpoints and the licence app's endpoints that the add-in calls, on 127.0.0.1.
// It is not Jira. State lives in memory and is seeded from seed.json beside the program.
using System;
using System.IO;

namespace JiraServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: JiraServer.exe <port> [seed.json]");
                return 2;
            }
            string seed = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            var server = new JiraStandIn(File.ReadAllText(seed));
            server.Start(port);
            Console.WriteLine($"Jira stand-in listening on {server.BaseUrl} (Ctrl+C to stop)");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
