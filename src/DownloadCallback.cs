using UnityEngine;

public delegate void DownloadCallback(string error, string url, WWW www);
