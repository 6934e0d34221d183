using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// VFS资源包: int32 entry count; per entry int32 name length, UTF-8 name (full path such as
/// "LuaScript/Boot.lua"), int64 offset from the file start, int64 size; then the data.
/// Little-endian.
/// </summary>
public class VFSPackage
{
    private FileStream stream = null;
    private Dictionary<string, VFSNode> nodes = new Dictionary<string, VFSNode>();

    /// <summary>
    /// Keeps fs open for later reads and reads its index. A broken index is logged and leaves the
    /// package empty.
    /// </summary>
    public bool Load(FileStream fs)
    {
        stream = fs;
        nodes.Clear();
        try
        {
            BinaryReader reader = new BinaryReader(fs, Encoding.UTF8, true);
            fs.Seek(0, SeekOrigin.Begin);
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int nameLength = reader.ReadInt32();
                byte[] nameBytes = reader.ReadBytes(nameLength);
                if (nameBytes.Length != nameLength)
                {
                    throw new EndOfStreamException();
                }
                string name = Encoding.UTF8.GetString(nameBytes);
                long offset = reader.ReadInt64();
                long size = reader.ReadInt64();
                nodes[name] = new VFSNode(offset, size);
            }
        }
        catch (Exception exp)
        {
            Debug.LogError(string.Format("VFSPackage, bad index: {0}, info={1}", fs.Name, exp.Message));
            nodes.Clear();
            return false;
        }
        return true;
    }

    /// <summary>
    /// null when the package has no such entry.
    /// </summary>
    public byte[] ReadBytes(string filename)
    {
        VFSNode node;
        if (stream == null || !nodes.TryGetValue(filename, out node))
        {
            return null;
        }
        if (node.offset < 0 || node.size < 0 || node.offset + node.size > stream.Length)
        {
            return null;
        }

        byte[] bytes = new byte[node.size];
        stream.Seek(node.offset, SeekOrigin.Begin);
        int done = 0;
        while (done < bytes.Length)
        {
            int read = stream.Read(bytes, done, bytes.Length - done);
            if (read <= 0)
            {
                return null;
            }
            done += read;
        }
        return bytes;
    }

    /// <summary>
    /// The entry as UTF-8 text; "" when the package has no such entry.
    /// </summary>
    public string ReadText(string filename)
    {
        byte[] bytes = ReadBytes(filename);
        if (bytes == null)
        {
            return string.Empty;
        }
        return Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Closes the stream and forgets the index.
    /// </summary>
    public void Unload()
    {
        if (stream != null)
        {
            stream.Close();
            stream = null;
        }
        nodes.Clear();
    }
}
