// Stand-in for the game's servers (patch CDN, account service, bug reports, recharge, TCP game
// server): one small program on 127.0.0.1. Options: --root DIR, --http PORT, --tcp PORT
// (0 takes a free port; the line printed at start names the ports in use), --ca FILE (where the
// CA of its https certificates is written, default game-servers-ca.pem in the temp folder).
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
        string caFile = Path.Combine(Path.GetTempPath(), "game-servers-ca.pem");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--root": root = args[i + 1]; break;
                case "--http": httpPort = int.Parse(args[i + 1]); break;
                case "--tcp": tcpPort = int.Parse(args[i + 1]); break;
                case "--ca": caFile = args[i + 1]; break;
                default:
                    Console.Error.WriteLine("usage: Server [--root DIR] [--http PORT] [--tcp PORT] [--ca FILE]");
                    return 1;
            }
        }
        if (args.Length % 2 != 0)
        {
            Console.Error.WriteLine("usage: Server [--root DIR] [--http PORT] [--tcp PORT] [--ca FILE]");
            return 1;
        }
        root = Path.GetFullPath(root);

        TcpListener http = new TcpListener(IPAddress.Loopback, httpPort);
        TcpListener tcp = new TcpListener(IPAddress.Loopback, tcpPort);
        http.Start();
        tcp.Start();
        HttpServer.SaveCa(caFile);
        new HttpServer(root, new AccountService()).Run(http);
        GameServer.Run(tcp);

        Console.WriteLine(string.Format("Server listening: http=127.0.0.1:{0} tcp=127.0.0.1:{1} root={2} ca={3}",
            ((IPEndPoint)http.LocalEndpoint).Port, ((IPEndPoint)tcp.LocalEndpoint).Port, root, caFile));
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
