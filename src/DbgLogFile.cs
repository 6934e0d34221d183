/*
 * Writes debug text to a file under the debug log directory: Open recreates the file, Append
 * queues text in memory, Flush writes the queue, and WriteNow writes one string at once.
 */
using System.IO;
using System.Text;

public static class DbgLogFile
{
    private static FileStream stream = null;
    private static StringBuilder sb = new StringBuilder();

    public static void Open(string filename)
    {
        string filepath = Path.Combine(DirDefine.DBGLOG_DIR, filename);
        // Deleting the file first means Append mode still starts every Open with an empty file.
        BaseHelper.ForceDeleteFile(filepath);
        stream = new FileStream(filepath, FileMode.Append);
    }

    public static void Append(string str)
    {
        sb.Append(str);
    }

    public static void WriteNow(string str)
    {
        if (null == stream)
        {
            return;
        }

        byte[] bytes = System.Text.Encoding.Default.GetBytes(str);
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
        // This also discards any text queued by Append that has not been flushed.
        sb.Length = 0;
    }

    public static void Flush()
    {
        if (null == stream)
        {
            return;
        }

        byte[] bytes = System.Text.Encoding.Default.GetBytes(sb.ToString());
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
        sb.Length = 0;
    }

    public static void Close()
    {
        if (null == stream)
        {
            return;
        }

        stream.Close();
        stream = null;
    }
}
