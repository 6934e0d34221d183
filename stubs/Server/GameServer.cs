// Stand-in for the game's TCP server. It speaks BaseSocketTask's framing and answers every
// request with its own body.
// Request: one byte 0xFF, an int32 body length (little-endian), the body.
// Reply:   one byte package count (here 1), then per package an int32 length (little-endian)
//          and the body.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

public static class GameServer
{
    const byte REQUEST_MARK = 255;

    public static void Run(TcpListener listener)
    {
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                // A thread of its own: a kept-alive connection blocks while it waits.
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        });
    }

    static void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                byte[] header = new byte[5];
                // A connection may carry several requests; it ends when the client closes it.
                while (ReadFull(stream, header, 5))
                {
                    int length = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(1));
                    if (header[0] != REQUEST_MARK || length < 0)
                    {
                        return;
                    }
                    byte[] body = new byte[length];
                    if (!ReadFull(stream, body, length))
                    {
                        return;
                    }
                    byte[] reply = new byte[5 + length];
                    reply[0] = 1;
                    BinaryPrimitives.WriteInt32LittleEndian(reply.AsSpan(1), length);
                    Array.Copy(body, 0, reply, 5, length);
                    stream.Write(reply, 0, reply.Length);
                }
            }
        }
        catch (IOException)
        {
        }
        catch (SocketException)
        {
        }
    }

    static bool ReadFull(Stream stream, byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n <= 0)
            {
                return false;
            }
            read += n;
        }
        return true;
    }
}
