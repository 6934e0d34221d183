/*
 * Reads this platform's install URL from the install node of a config XML and fires
 * VersionNeedInstallNewBinary with it. The event fires even when the node is missing or the URL is
 * empty, passing an empty string.
 */
using System;
using System.Security;
using UnityEngine;

public static class InstallBinRedirect
{
    public static void SetEnv(SecurityElement root)
    {
        // {install:  {android/ios/win32/editor: "url"}}
        String url = String.Empty;
        SecurityElement nodeUrl = XmlReadHandle.FindChildByName(root, "install");
        if (nodeUrl != null)
        {
            url = XmlReadHandle.GetAttribute(nodeUrl, GetPlatformString());
            if (String.IsNullOrEmpty(url))
            {
                Debug.LogError("install url is empty!");
            }
        }

        // 通知前端弹出安装文件界面
        Eventer.Fire("VersionNeedInstallNewBinary", url);
    }

    //--------------------------------------------------
    // 逻辑操作
    //--------------------------------------------------
    public static String GetPlatformString()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "ios";
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return "win32";
        }
        // Platforms other than Android, iOS and the Windows player or editor get this value as
        // their attribute name.
        return "(unknow)";
    }
}
