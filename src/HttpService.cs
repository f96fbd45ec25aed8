/*
 * Runs HTTP GET and POST requests as coroutines on a persistent singleton component. Each request
 * is tried up to three times with a one-second pause after each failure, and the callback then
 * receives success and the response text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class HttpService : MonoBehaviour
{
    private static HttpService _instance;

    public static HttpService Instance
    {
        get
        {
            if (_instance == null)
            {
                // Falls back to an HttpService already in the scene; one must exist, as none is
                // created here.
                _instance = FindObjectOfType<HttpService>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys its own GameObject,
        // so only one service remains.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (this != _instance)
            {
                Destroy(this.gameObject);
            }
        }
    }

    //Public methods
    public void Post(string url, string content, Action<bool,string> callback)
    {
        StartCoroutine(DoPost(url, content, callback));
	}
	
	//Private nethods
	private IEnumerator DoPost(string url, string content,Action<bool, string> callback)
	{
        var contentBytes = System.Text.Encoding.UTF8.GetBytes(content);

        //Building the POST Header
        var postHeader = new Dictionary<string, string>();
        postHeader.Add("Content-Type", "text/plain");
        // Content-Length is the UTF-8 byte count, which can exceed the character count of content.
        postHeader.Add("Content-Length", contentBytes.Length + string.Empty);

        //Try X times 
        var success = false;
        var tries = 0;
        WWW www = null;

        while (!success && tries < 3)
        {
            www = new WWW(url, contentBytes, postHeader);
            yield return www;
            if (www.error == null)
            {
                success = true;            
            }
            else
            {
                // The pause also follows the third failed attempt before giving up.
                yield return new WaitForSeconds(1);
            }
            tries++;
        }
        if (callback != null)
        {
            // Reports the last attempt: its error state and its response text.
            callback(www.error == null, www.text);
        }
        
	}

    public void Get(string url, Action<bool, string> callback)
    {
        StartCoroutine(DoGet(url, callback));
    }

    //Private nethods
    private IEnumerator DoGet(string url, Action<bool, string> callback)
    {
        //Try X times 
        var success = false;
        var tries = 0;
        WWW www = null;

        while (!success && tries < 3)
        {
            www = new WWW(url);
            yield return www;
            if (www.error == null)
            {
                success = true;
            }
            else
            {
                yield return new WaitForSeconds(1);
            }
            tries++;
        }
        // Unlike DoPost, a callback is required here.
        callback(success, www.text);
    }



}
