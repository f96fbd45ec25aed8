/*
 * Keeps the player's scores in a local JSON file and submits and reads leaderboard scores through
 * the backend. The score list is loaded from disk on first use and kept in memory, and the whole
 * list is rewritten after each added score. AddScore saves locally, uploads to Steam when in use
 * and posts encrypted to the server; GetHighScore returns the local list or one server page.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using SimpleJSON;
using UnityEngine;

public class HighScoreService
{
    private static HighScoreService _Instance { get; set; }

    private static List<int> LocalScoreList { get; set; }
    private static string LocalScoreFileName { get; set; }
    public static HighScoreService Instance
    {
        get
        {
            // LocalScoreFileName is assigned only on this path, together with the first instance.
            if (_Instance == null)
            {
                _Instance = new HighScoreService();
                LocalScoreFileName = "localScores.txt";
            }
            return _Instance;
        }
        set { _Instance = value; }
    }

    public void GetHighScore(string mode, int page, Action<bool, int, List<ScoreData>> callback)
    {
        var scoreList = new List<ScoreData>();
        // Local mode lists every stored score, unsorted in the order added, under the current
        // user's ID and name; the page is only passed back.
        if (mode == "local")
        {
            var localScores = GetLocalHighScores();
            for(var i = 0; i < localScores.Count; i++)
            {
                scoreList.Add(new ScoreData(ApplicationModel.UserInfo.UserID, ApplicationModel.UserInfo.UserName, localScores[i]));
            }
            callback(true, page, scoreList);
        }
        else
        {
            // Any other mode names a server leaderboard requested as /highscore/<mode>/<page>; on
            // failure the callback gets an empty list.
            HttpService.Instance.Get(BackendService.GetBaseDomain() + "/highscore/" + mode + "/" + page, (success, response) =>
            {
                if (success)
                {
                    var data = JSON.Parse(response);

                    for (var i = 0; i < data["scores"].Count; i++)
                    {
                        scoreList.Add(new ScoreData(data["scores"][i]["userID"].AsInt, data["scores"][i]["alias"].Value, data["scores"][i]["points"].AsInt));
                    }
                }
                callback(success, page, scoreList);
            });
        }
    }
    public void AddScore(int userID, int points, Action<bool> callback)
    {
        // The Steam upload is separate from the backend post, and its outcome is not reported to
        // the callback.
        if (SteamManager.Instance.useSteam)
        {
            SteamManager.Instance.UploadSteamScore(points);
        }
        Debug.Log("Try to add score for user " + userID);
        var data = new JSONClass();
        data.Add("userId", new JSONData(userID));
        data.Add("points", new JSONData(points));

        // Saved locally before the post, so the score is kept even when the server cannot be
        // reached.
        AddLocalScore(points);

        HttpService.Instance.Post(BackendService.GetBaseDomain() + "/highscore", EncryptionUtil.Encrypt(data.ToString()), (success, response) =>
        {
            callback(success);
        });

        
    }
    public List<int> GetLocalHighScores()
    {
        if (LocalScoreList == null)
        {
            LoadLocalScore();
        }
        return LocalScoreList;
    }

    /// <summary>
    /// Returns false when loading or writing throws; if only the write failed, the score still
    /// stays in the in-memory list.
    /// </summary>
    public bool AddLocalScore(int points)
    {
        var success = true;
        try
        {
            if (LocalScoreList == null)
            {
                LoadLocalScore();
            }
            LocalScoreList.Add(points);
            WriteLocalScores();
        }
        catch(Exception e)
        {
            success = false;
        }

        Debug.Log("HighScoreService -> AddLocalScore: Success " + success);
        return success; 
    }

    private void WriteLocalScores()
    {
        var data = new JSONClass();
        var scores = new JSONArray();
        data.Add("scores", scores);

        for (var i = 0; i < LocalScoreList.Count; i++)
        {
            var scoreAux = new JSONClass();
            scoreAux.Add("points", new JSONData(LocalScoreList[i]));
            scores.Add("score", scoreAux);
        }

        // Written as plain unencrypted JSON, an object with a scores array of points entries,
        // replacing the previous file.
        FileAccessUtil.WriteAllText(LocalScoreFileName, data.ToString());
    }

    private void LoadLocalScore()
    {
        // A missing file means no scores yet, not an error.
        if (!FileAccessUtil.Exists(LocalScoreFileName))
        {
            LocalScoreList = new List<int>();
            return;
        }

        var content = FileAccessUtil.ReadAllText(LocalScoreFileName);
        var data = JSON.Parse(content);
        if (LocalScoreList == null)
        {
            LocalScoreList = new List<int>();
        }
        for (var i = 0; i < data["scores"].Count; i++)
        {
            LocalScoreList.Add(data["scores"][i]["points"].AsInt);
        }
    }
}

public class ScoreData
{
    public ScoreData(int userID, string alias, int points)
    {
        UserID = userID;
        Alias = alias;
        Points = points;
    }

    public int UserID { get; set; }
    public string Alias { get; set; }
    public int Points { get; set; }
}
