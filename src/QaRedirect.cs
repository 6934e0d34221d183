/*
 * Applies a QA dispatch override from the qa node of a config XML. The first child whose bin
 * attribute parses and equals the running binary version sets GlobeVar's dispatch server and, if
 * one is given, its port.
 */
using System;
using System.Security;
using UnityEngine;

public static class QaRedirect
{
    public static QaRedirectCode SetQaDispatch(SecurityElement root)
    {
        SecurityElement node = XmlReadHandle.FindChildByName(root, "qa");
        if (node == null)
        {
            return QaRedirectCode.XmlQaNodeNotConfig;
        }

        foreach (SecurityElement child in node.Children)
        {
            string sBin = XmlReadHandle.GetAttribute(child, "bin");

            VersionData bin = new VersionData();
            // Entries with unparsable or non-matching bin versions are skipped.
            if (!bin.Load(sBin))
            {
                continue;
            }

            if (!GlobeVar.binaryVersion.Equal(bin))
            {
                continue;
            }

            string dispatchServer = XmlReadHandle.GetAttribute(child, "dispatchServer");
            // A matching entry without a server ends the search with an error rather than trying
            // later entries.
            if (String.IsNullOrEmpty(dispatchServer))
            {
                return QaRedirectCode.DispatchServerIpInvalid;
            }
            GlobeVar.dispatchServer = dispatchServer;
            // 尝试处理dispatch port
            string sPort = XmlReadHandle.GetAttribute(child, "dispatchPort");
            if (!string.IsNullOrEmpty(sPort))
            {
                int port = 0;
                // An unparsable port leaves the previous GlobeVar.dispatchPort unchanged.
                if (int.TryParse(sPort, out port))
                {
                    GlobeVar.dispatchPort = port;
                }
            }

            return QaRedirectCode.OK;
        }

        return QaRedirectCode.BinNotFound;
    }
}
