// A stand-in for the app's backend server, written from the app's callers. Usage:
//   Service.exe <prefix, e.g. http://127.0.0.1:8080/> <data folder>
using System;
using System.Threading;

namespace Service
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Service.exe <prefix, e.g. http://127.0.0.1:8080/> <data folder>");
                return 1;
            }
            Server server = new Server(args[0], args[1]);
            server.Start();
            Console.WriteLine("Listening on " + args[0] + ", serving " + args[1]);
            // Runs until the process is killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
