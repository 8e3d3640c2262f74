// Stand-in for the NFON portal API, configuration API and sign-in token URL; serves them on 127.0.0.1 for runs and tests.
// This file: the console entry "NfonStub.exe PORT [seedDir]", which serves until the process is killed.
using System;
using System.Threading;

namespace NfonStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("Aufruf: NfonStub.exe PORT [seedDir]");
                return 2;
            }

            StubServer server = new StubServer(port, args.Length > 1 ? args[1] : null);
            server.Start();
            Console.WriteLine("NfonStub listening on " + server.BaseUrl);
            Console.Out.Flush();
            // Not Console.ReadLine: under nohup stdin is closed and that would end the server at once.
            new ManualResetEvent(false).WaitOne();
            return 0;
        }
    }
}
