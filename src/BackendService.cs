/*
 * Sends synchronous plain-text HTTP requests to a game backend whose base address is chosen by two
 * static flags, with retrying overloads and a health probe. Each call appends a path suffix to
 * GetBaseDomain and goes through Request, blocking the caller for up to the timeout.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

public class BackendService
{
    /// <summary>
    /// Milliseconds, applied as the HttpWebRequest timeout on every request.
    /// </summary>
    public const int Default_Timeout = 3000;
    public enum ErrorType
    {
        OK,
        Unknown,
        ServerError,
        UserExists,
    }

    public static bool useLocalServer = false;
    /// <summary>
    /// Read only when useLocalServer is true; otherwise the remote address is used regardless.
    /// </summary>
    public static bool useLANServer = false;

    public static string GetBaseDomain()
    {
        if(useLocalServer)
        {
            if(!useLANServer)
            {
                return "http://localhost:8080/rest";
            }
            else
            {
                return "http://192.168.3.144:8888";
            }
        }
        else
        {
            return "http://game-backend.example:8080/rest";
        }
    }

    public static string Post(string content, string urlPostFix)
    {
        return Request(content, urlPostFix, "POST");
    }

    public static string Get(string urlPostFix)
    {
        return Request(null, urlPostFix, "GET");
    }

    /// <summary>
    /// Retries only WebException: with tries 3, up to three requests are made and the third failure
    /// is rethrown. Other exceptions escape on the first attempt, and tries of zero or less sends
    /// nothing and returns null.
    /// </summary>
    public static string Post(string content, string urlPostFix, int tries)
    {
        int currentTry = 0;
        string result;
        while(currentTry < tries)
        {
            try
            {
                result = Request(content, urlPostFix, "POST");
            }
            catch(WebException exp)
            {
                currentTry++;
                if(currentTry == tries)
                {
                    throw exp;
                }
                else
                {
                    continue;
                }
            }
            return result;
        }
        return null;
    }

    /// <summary>
    /// Same retry rules as the POST overload.
    /// </summary>
    public static string Get(string urlPostFix, int tries)
    {
        int currentTry = 0;
        string result;
        while (currentTry < tries)
        {
            try
            {
                result = Request(null, urlPostFix, "GET");
            }
            catch (WebException exp)
            {
                currentTry++;
                if (currentTry == tries)
                {
                    throw exp;
                }
                else
                {
                    continue;
                }
            }
            return result;
        }
        return null;
    }

    private static string Request(string content, string urlPostFix, string method)
    {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(GetBaseDomain() + urlPostFix);
        request.Timeout = Default_Timeout;
        request.ContentType = "text/plain";
        request.Accept = "text/plain";
        request.Method = method;
        // GET calls pass null content, so no request body stream is opened.
        if (content != null)
        {
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                streamWriter.Write(content);
                streamWriter.Flush();
                streamWriter.Close();
            }
        }

        // HttpWebRequest throws WebException for error status codes and timeouts, which is what
        // the retry loops catch.
        HttpWebResponse response = (HttpWebResponse)request.GetResponse();

        string result;

        using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
        {
            result = streamReader.ReadToEnd();
        }
        return result;
    }

    /// <summary>
    /// A single attempt: any exception yields false, and the response body is ignored.
    /// </summary>
    public static bool DoHealthCheck()
    {
        try
        {
            string result = Get("/health");
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
