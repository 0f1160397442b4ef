// Stand-in for the TelraRix analytics server: the console start of the receiver; prints each event it accepts.
using System;
using System.Threading;

namespace TelraRixReceiver
{
    public static class Program
    {
        public const string Usage = "usage: dotnet run --project stubs/TelraRixReceiver -- PORT [PROJECT KEY]";

        /// <summary>The project and key default to the ones TelraRixConfig names.</summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1 && args.Length != 3 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            string project = args.Length == 3 ? args[1] : "YOUR_PROJECT_ID";
            string key = args.Length == 3 ? args[2] : "YOUR_API_KEY";
            _ = new Receiver(port, project, key, Console.WriteLine);
            Console.WriteLine($"TelraRix receiver: listening on http://127.0.0.1:{port}/ (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
