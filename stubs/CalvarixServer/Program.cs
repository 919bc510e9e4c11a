// Part of the Calvarix stand-in (see CalvarixServer.cs): the command line.
// mono CalvarixServer.exe [--port 5055] [--seed path/to/seed.json] [--token-lifetime seconds]; stops on Ctrl+C.
// It also serves every route over TLS on 443, the OpenCDE client's port (binding it needs the right to).
using System;
using System.Net.Sockets;
using System.Threading;

namespace CalvarixStub
{
    /// <summary>
    /// Reads flag-value pairs (an unknown flag prints usage and exits 2; an unpaired last argument
    /// is skipped), starts the server, then blocks until Ctrl+C, cancelling its default termination
    /// so Stop runs.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 5055, tokenLifetime = 0;
            string seed = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--seed": seed = args[i + 1]; break;
                    case "--token-lifetime": tokenLifetime = int.Parse(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine("usage: CalvarixServer.exe [--port N (0: free port)] [--seed FILE] [--token-lifetime SECONDS]");
                        return 2;
                }
            }

            var server = new CalvarixServer(port, seed) { Log = Console.Out };
            if (tokenLifetime > 0) server.AccessTokenLifetime = TimeSpan.FromSeconds(tokenLifetime);
            server.Start();
            Console.WriteLine($"Calvarix stand-in listening on {server.BaseUrl} (Ctrl+C stops it)");
            try
            {
                server.AddTlsPort();
                Console.WriteLine($"OpenCDE routes also on https://127.0.0.1:443 (certificate: {CalvarixServer.TlsCertificatePemFile})");
            }
            catch (SocketException ex)
            {
                Console.Error.WriteLine("No TLS on 443 (the OpenCDE client's port): " + ex.Message);
            }

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
