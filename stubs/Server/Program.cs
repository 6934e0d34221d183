// Stand-in for the game's servers (patch CDN, account service, bug reports, recharge, TCP game
// server): one small program on 127.0.0.1. Options: --root DIR, --http PORT, --tcp PORT
// (0 takes a free port; the line printed at start names the ports in use).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        string root = ".";
        int httpPort = 8080;
        int tcpPort = 18888;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--root": root = args[i + 1]; break;
                case "--http": httpPort = int.Parse(args[i + 1]); break;
                case "--tcp": tcpPort = int.Parse(args[i + 1]); break;
                default:
                    Console.Error.WriteLine("usage: Server [--root DIR] [--http PORT] [--tcp PORT]");
                    return 1;
            }
        }
        if (args.Length % 2 != 0)
        {
            Console.Error.WriteLine("usage: Server [--root DIR] [--http PORT] [--tcp PORT]");
            return 1;
        }
        root = Path.GetFullPath(root);

        TcpListener http = new TcpListener(IPAddress.Loopback, httpPort);
        TcpListener tcp = new TcpListener(IPAddress.Loopback, tcpPort);
        http.Start();
        tcp.Start();
        new HttpServer(root, new AccountService()).Run(http);
        GameServer.Run(tcp);

        Console.WriteLine(string.Format("Server listening: http=127.0.0.1:{0} tcp=127.0.0.1:{1} root={2}",
            ((IPEndPoint)http.LocalEndpoint).Port, ((IPEndPoint)tcp.LocalEndpoint).Port, root));
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
