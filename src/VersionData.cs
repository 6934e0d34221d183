using System;
using System.Globalization;

/// <summary>
/// 版本号 a.b.c.d: a.b names the binary (the installed app), c is the major patch, d the minor
/// patch. A new instance is 0.0.0.0.
/// </summary>
public class VersionData
{
    private Int32[] parts = new Int32[4];

    /// <summary>
    /// Takes text of exactly four dot-separated non-negative integers; anything else returns false
    /// and leaves the value unchanged.
    /// </summary>
    public Boolean Load(String text)
    {
        if (String.IsNullOrEmpty(text))
        {
            return false;
        }

        String[] items = text.Split('.');
        if (items.Length != 4)
        {
            return false;
        }

        Int32[] values = new Int32[4];
        for (Int32 i = 0; i < 4; ++i)
        {
            if (!Int32.TryParse(items[i], NumberStyles.None, CultureInfo.InvariantCulture, out values[i]))
            {
                return false;
            }
        }

        parts = values;
        return true;
    }

    public void SetValue(VersionData src)
    {
        Array.Copy(src.parts, parts, 4);
    }

    public VersionData Clone()
    {
        VersionData ret = new VersionData();
        ret.SetValue(this);
        return ret;
    }

    /// <summary>
    /// Compares part by part from a to d: -1, 0 or 1.
    /// </summary>
    public Int32 CompareTo(VersionData target)
    {
        for (Int32 i = 0; i < 4; ++i)
        {
            if (parts[i] != target.parts[i])
            {
                return parts[i] < target.parts[i] ? -1 : 1;
            }
        }
        return 0;
    }

    public Boolean Equal(VersionData target)
    {
        return CompareTo(target) == 0;
    }

    /// <summary>
    /// Strictly greater than target.
    /// </summary>
    public Boolean Great(VersionData target)
    {
        return CompareTo(target) > 0;
    }

    /// <summary>
    /// Same binary: a and b equal.
    /// </summary>
    public Boolean BinaryEqual(VersionData target)
    {
        return parts[0] == target.parts[0] && parts[1] == target.parts[1];
    }

    /// <summary>
    /// A major patch has no minor part (d == 0).
    /// </summary>
    public Boolean IsMajorVersion()
    {
        return parts[3] == 0;
    }

    public void NormalizeToMajorVersion()
    {
        parts[3] = 0;
    }

    public void NormalizeToBinaryVersion()
    {
        parts[2] = 0;
        parts[3] = 0;
    }

    public override String ToString()
    {
        return String.Format("{0}.{1}.{2}.{3}", parts[0], parts[1], parts[2], parts[3]);
    }
}
