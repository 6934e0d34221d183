/*
 * Queues WWW requests and polls them once per frame. Download, PostUrl and Post each wrap a
 * request and its callback in a Task and append it to a shared list. The WWW constructor starts
 * the transfer at once. Update walks the list: it calls the callback with the request's error, URL
 * and WWW once the request is done, and fires a progress event while it is still running.
 * Callbacks run only from Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void DownloadCallback (string error, string url, WWW www);


public class DownloadManager : MonoBehaviour {

    public class Task
    {
        public DownloadCallback callback;
        public string url;
        public WWW www;
    }

    List<Task> tasks = new List<Task>();

	private static DownloadManager instance = null;
	public static DownloadManager Ins
	{
		get
		{
			return instance;
		}
	}

    public DownloadManager()
    {
        instance = this;
    }

    public void Download(string url0, DownloadCallback callback, bool useCDNCache = false)
    {
        // The current UTC tick count is appended so each call asks for a distinct URL, such as
        // a.zip?t=<ticks>. With useCDNCache the bare URL is requested instead.
        string url = string.Format("{0}?t={1}", url0, DateTime.UtcNow.Ticks);
        if(useCDNCache)
        {
            url = url0;
        }

        Debug.Log(string.Format("DownloadManager Add:{0}", url));

        Task task = new Task();
        task.callback = callback;
        // The task keeps url0, not the suffixed URL, so callbacks and progress events see the URL
        // the caller passed.
        task.url = url0;
        task.www = new WWW(url);

        tasks.Add(task);
    }

    public void PostUrl(string url, DownloadCallback callback)
    {
        Task task = new Task();
        task.callback = callback;
        task.url = url;
        task.www = new WWW(url);

        tasks.Add(task);
    }

    public void Post(string url, WWWForm form, DownloadCallback callback)
    {
        Task task = new Task();
        task.callback = callback;
        task.url = url;
        task.www = new WWW(url, form);

        tasks.Add(task);
    }

    void Update()
    {
        int count = tasks.Count;
        if(count == 0)
        {
            return;
        }

        // Walking backwards lets RemoveAt(i) drop finished tasks without shifting entries still to
        // be visited. Tasks that a callback appends land past i and wait for the next frame.
        for(int i = count - 1; i >= 0; i--)
        {
            Task task = tasks[i];
            if(task.www.isDone)
            {
                task.callback(task.www.error, task.url, task.www);
                tasks.RemoveAt(i);
            }
            else
            {
                Eventer.Fire("DownloadingFileProgress", task.url, task.www.progress);
            }
        }
    }
}
