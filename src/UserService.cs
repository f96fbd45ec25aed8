/*
 * Talks to the backend about user accounts: registering a user, checking whether a name is free
 * and fetching a daily seed, plus a local check for a stored user name. SaveUserInfo goes through
 * the coroutine-based HttpService and answers by callback, while the availability and seed lookups
 * block the calling thread with HttpWebRequest.
 */
using System;
using System.IO;
using System.Net;
using SimpleJSON;
using UnityEngine;


public class UserService
{
    public UserService()
    {
    }

    private static UserService _Instance { get; set; }

    public static UserService Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new UserService();
            }
            return _Instance;
        }
        set { _Instance = value; }
    }

    /// <summary>
    /// Posts the user name, login mode and alias as encrypted JSON, then calls back with a user ID,
    /// which is -1 when no usable one came back, and an error type.
    /// </summary>
    public void SaveUserInfo(string userName, UserInfo.LoginMode mode, string alias, Action<int, BackendService.ErrorType> callback)
    {
        var data = new JSONClass();
        data.Add("userName", new JSONData(userName));
        data.Add("loginMode", new JSONData(mode.ToString()));
        data.Add("alias", new JSONData(alias));
        HttpService.Instance.Post(BackendService.GetBaseDomain() + "/user", EncryptionUtil.Encrypt(data.ToString()), (success, response) =>
        {
            // Parsed before success is checked; after a transport failure the parsed node is not
            // used.
            var responseNode = JSON.Parse(response);
            if (success)
            {
                int userID;
                BackendService.ErrorType errorType;
                if (mode == UserInfo.LoginMode.Manual)
                {
					// A missing or empty error field counts as success; in manual mode any error,
					// including UserExists, yields ID -1.
					if (String.IsNullOrEmpty(responseNode["error"]))
                    {
                        errorType = BackendService.ErrorType.OK;
                        userID = responseNode["userId"].AsInt;
                    }
                    else
                    {
                        errorType = this.GetErrorType(responseNode["error"].Value);
                        userID = -1;
                    }
                }
                else
                {
					// For other login modes an existing user is not a failure: error 1 with userId
					// 42 gives (42, UserExists), where manual mode would give (-1, UserExists).
					if (String.IsNullOrEmpty(responseNode["error"]))
                    {
                        errorType = BackendService.ErrorType.OK;
                        userID = responseNode["userId"].AsInt;
                    }
                    else if (this.GetErrorType(responseNode["error"]) == BackendService.ErrorType.UserExists)
                    {
                        errorType = this.GetErrorType(responseNode["error"].Value);
                        userID = responseNode["userId"].AsInt;
                    }
                    else
                    {
                        errorType = this.GetErrorType(responseNode["error"].Value);
                        userID = -1;
                    }
                }
                callback(userID, errorType);
            }
            else
            {
                callback(-1, BackendService.ErrorType.Unknown);
            }
        });
    }

    private BackendService.ErrorType GetErrorType(string error)
    {
        // Only error code 1 is recognised; every other value, including null, maps to Unknown.
        switch (error)
        {
            case "1":
                return BackendService.ErrorType.UserExists;
            default:
                return BackendService.ErrorType.Unknown;
        }
    }

    //Beware, please don't user this method asynchronously
    public bool CheckUserAvailability(string userName, string loginMode)
    {
        // A null name or mode is sent as an empty string, and both are URL-escaped; the request
        // blocks for up to three seconds, and any network or parse exception reaches the caller.
        var request = (HttpWebRequest)WebRequest.Create(BackendService.GetBaseDomain() + "/user?userName=" + Uri.EscapeDataString(userName ?? string.Empty) + "&loginMode=" + Uri.EscapeDataString(loginMode ?? string.Empty));
        request.Timeout = 3000;
        request.Method = "GET";

        var response = (HttpWebResponse)request.GetResponse();
        using (var reader = new StreamReader(response.GetResponseStream()))
        {
            var responseText = reader.ReadToEnd();
            var responseNode = JSON.Parse(responseText);
            var available = responseNode["available"].AsBool;
            return available;
        }        
    }

    public string GetDailySeed(string userName, string loginMode)
    {
        try
        {
            // Same query shape as CheckUserAvailability but with a six-second timeout, and any
            // failure returns null instead of throwing.
            var request = (HttpWebRequest)WebRequest.Create(BackendService.GetBaseDomain() + "/seed?userName=" + Uri.EscapeDataString(userName ?? string.Empty) + "&loginMode=" + Uri.EscapeDataString(loginMode ?? string.Empty));
            request.Timeout = 6000;
            request.Method = "GET";

            var response = (HttpWebResponse)request.GetResponse();
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                var responseText = reader.ReadToEnd();
                var responseNode = JSON.Parse(responseText);
                return responseNode["seed"].Value;
            }
        }
        catch (Exception e)
        {
            return null;
        }

    }

    public bool IsNewUser()
    {
        //UserName is null by default or when is in the login scene;
        var name = PlayerPrefs.GetString("UserName", null);
        // An empty stored name is treated the same as none.
        if (string.IsNullOrEmpty(name))
        {
            return true;
        }
        return false;
    }
}
