/*
 * Tracks which collectible cards the player has found and how often, in an encrypted per-user
 * local file synced with a backend. Init creates the singleton, optionally syncs, and fills the
 * weighted drop pool from the ActiveCards XML; Instance is null until it runs. Sync reloads the
 * local file and, once the interval has passed and the user is online, pushes it to the server,
 * fetches the server copy, merges and writes the result back. CardFound records a drop
 * immediately, and the GetCardsFor methods roll drops from the pool and build card objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using SimpleJSON;
using UnityEngine;
using Random = UnityEngine.Random;

public class CardsService
{
    /// <summary>
    /// Seconds between server syncs, as it is added to Time.unscaledTime: 600, or ten minutes.
    /// </summary>
    private static float SyncRate = 10 * 60;

    private CardsService(UserInfo userInfo)
    {
        FoundCards = new Dictionary<string, CardData>();
        DroppableCards = new List<CardInfo> {};
        this.UserInfo = userInfo;
    }

    public event Action<bool> OnSyncComplete;

    private static CardsService _Instance { get; set; }

    /// <summary>
    /// Relative name of the current user's card file, set by Init; every load and save uses it.
    /// </summary>
    private static string CardsFileName { get; set; }

    /// <summary>
    /// Unscaled time after which a server sync is due; it starts at 0 and moves forward only after
    /// a completed merge.
    /// </summary>
    private static float NextSync { get; set; }

    public bool InitDone { get; set; }

    public static CardsService Instance
    {
        get { return _Instance; }
        set { _Instance = value; }
    }

    public Dictionary<string, CardData> FoundCards { get; private set; }

    public List<CardInfo> DroppableCards { get; private set; }
    private UserInfo UserInfo { get; set; }

    public static void Init(UserInfo userInfo, bool sync = true)
    {
        if (_Instance == null || !_Instance.InitDone)
        {
            CardsFileName = "playerCards_" + userInfo.UserID + ".txt";
            _Instance = new CardsService(userInfo);

            //Move from guest to user file
            if (userInfo.UserID != -1 && FileAccessUtil.Exists("playerCards_-1.txt"))
            {
                // Guest progress lives under user ID -1; a logged-in non-Steam user without a file
                // of their own takes over the guest file. Any exception here is caught and
                // ignored, so Init still completes.
                try
                {

                    if (!SteamManager.Instance.useSteam && !FileAccessUtil.Exists("playerCards_" + userInfo.UserID + ".txt"))
                    {
                        FileAccessUtil.Move("playerCards_-1.txt", "playerCards_" + userInfo.UserID + ".txt");
                    }
                }
                catch (Exception e)
                {

                }
                
            }

            _Instance.InitDone = true;
        }
        if (sync)
        {
            Instance.Sync((success) => Debug.Log("CardsService.Init -> Sync done: " + success));
        }
        Instance.LoadDroppableCards();
    }

    public static void DeleteLocalFile()
    {
        if (File.Exists(CardsFileName))
        {
            File.Delete(CardsFileName);
        }
    }

    ///////////////////////////////////////////////////////////////////////////////
    //Methods
    public bool MustSync()
    {
        return Time.unscaledTime > NextSync;
    }

    public void Sync(Action<bool> callback)
    {
        bool success = true;
       
        try
        {
            // Each sync starts from the local file and replaces FoundCards; CardFound saves at
            // once, so no count is lost this way.
            FoundCards = GetLocalVersion();
            // Needs the interval to have passed and an online user with a name; otherwise only the
            // local file is rewritten.
            if (Time.unscaledTime > NextSync && this.UserInfo != null && this.UserInfo.IsOnline && this.UserInfo.UserName != null)
            {
                // Local data is posted before the server copy is fetched, so the fetch can already
                // reflect this push; the post result is not checked.
                PushToServer(FoundCards, () =>
                {
                    // This runs later from the HTTP coroutine, outside the outer try, so it
                    // catches on its own; the fetch below blocks.
                    try
                    {
                        var serverVersion = GetServerVersion();
                        var mergedVersion = Merge(FoundCards, serverVersion);
                        FoundCards = mergedVersion;

                        PushToLocal(FoundCards);
                        // Reached only after a successful merge, so a failed fetch leaves NextSync
                        // alone and the next Sync retries.
                        NextSync = Time.unscaledTime + SyncRate;
                        callback(true);
                    }
                    catch(Exception e)
                    {
                        callback(false);
                    }
                   
                });
            }
            else
            {
                PushToLocal(FoundCards);
                callback(true);
            }
        }
        catch (Exception ex)
        {
            success = false;
            callback(false);
        }
    }

    private Dictionary<string, CardData> GetServerVersion()
    {
        // Blocking GET with a three-second timeout; a timeout or error status throws, and Sync
        // turns that into a false callback.
        var url = BackendService.GetBaseDomain() + "/cards/" + UserInfo.UserID;

        var request = (HttpWebRequest)WebRequest.Create(url);
        request.Timeout = 3000;
        request.Method = "GET";

        String result;
        var response = (HttpWebResponse)request.GetResponse();
        Stream receiveStream = null;
        StreamReader readStream = null;
        try
        {
            receiveStream = response.GetResponseStream();
            readStream = new StreamReader(receiveStream);
            result = readStream.ReadToEnd();
            return ParseJSON(result);
        }
        finally
        {
            readStream.Close();
            receiveStream.Close();
           
        }
    }

    private Dictionary<string, CardData> ParseJSON(string payload)
    {
        // Reads the layout MapToJSON writes; a repeated cardId makes Dictionary.Add throw.
        var data = JSON.Parse(payload);
        var map = new Dictionary<string, CardData>();

        for (var i = 0; i < data["cards"].Count; i++)
        {
            map.Add(data["cards"][i]["cardId"].Value, new CardData(data["cards"][i]["cardId"].Value, data["cards"][i]["foundCount"].AsInt));
        }

        return map;
    }

    private Dictionary<string, CardData> GetLocalVersion()
    {
        // With no file yet, as for a new user, this gives an empty map rather than an error.
        if (!FileAccessUtil.Exists(CardsFileName))
        {
            return new Dictionary<string, CardData>();
        }

        var content = FileAccessUtil.ReadAllText(CardsFileName);
        var decrypted = EncryptionUtil.Decrypt(content);
        return ParseJSON(decrypted);
    }

    private Dictionary<string, CardData> ParseCSV(string payload)
    {
        // Reads the id;count lines MapToString writes, splitting on CRLF or LF; the line fire;3
        // becomes card fire with count 3.
        var lines = payload.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        var map = new Dictionary<string, CardData>();

        for (var i = 0; i < lines.Length; i++)
        {
            var line = lines[i];
            if (line == null || line == string.Empty)
            {
                continue;
            }

            var fields = line.Split(new[] { ";" }, StringSplitOptions.None);
            // Shorter lines are skipped and extra fields are ignored; a non-numeric count or a
            // repeated ID throws.
            if (fields.Length >= 2)
            {
                map.Add(fields[0], new CardData(fields[0], Convert.ToInt32(fields[1])));
            }
        }

        return map;
    }

    /// <summary>
    /// Keeps the higher count per card and adds server-only cards; nothing is lowered or removed.
    /// Example: local fire=2 with server fire=5, ice=1 gives fire=5, ice=1.
    /// </summary>
    private Dictionary<string, CardData> Merge(Dictionary<string, CardData> localVersion, Dictionary<string, CardData> serverVersion)
    {
        var mergedVersion = new Dictionary<string, CardData>();

        foreach (var card in localVersion)
        {
            // Shares the local CardData objects, so raising a count below also changes
            // localVersion's entries.
            mergedVersion.Add(card.Key, card.Value);
        }

        bool changes = false;
        foreach (var card in serverVersion)
        {
            if (mergedVersion.ContainsKey(card.Key))
            {
                if (mergedVersion[card.Key].FoundCount < card.Value.FoundCount)
                {
                    mergedVersion[card.Key].FoundCount = card.Value.FoundCount;
                    changes = true;
                }
            }
            else
            {
                mergedVersion.Add(card.Key, card.Value);
                changes = true;
            }
        }

        return mergedVersion;
    }

    private void PushToLocal(Dictionary<string, CardData> map)
    {
        FileAccessUtil.WriteAllText(CardsFileName, EncryptionUtil.Encrypt(MapToJSON(map)));
    }

    private void PushToServer(Dictionary<string, CardData> map, Action callback)
    {
        var data = MapToJSON(map);
        var url = BackendService.GetBaseDomain() + "/cards/" + UserInfo.UserID;

        var encrypted = EncryptionUtil.Encrypt(data);

		HttpService.Instance.Post(url, encrypted, (success, response) =>
		{
            // Runs whatever the post result was, so Sync moves on to the fetch even after a failed
            // push.
            callback();
        });
    }

    /// <summary>
    /// Adds one to the card's count, starting at 1 for a new card, and saves locally before any
    /// network call, so the drop is kept offline.
    /// </summary>
    public void CardFound(string id)
    {
        if (FoundCards.ContainsKey(id))
        {
            FoundCards[id] = new CardData(id, FoundCards[id].FoundCount + 1);
        }
        else
        {
            FoundCards.Add(id, new CardData(id, 1));
        }
        PushToLocal(FoundCards);
        // Pushes the whole map, ignores the result and leaves NextSync untouched.
        if (this.UserInfo != null && this.UserInfo.IsOnline && this.UserInfo.UserName != null)
        {
            PushToServer(FoundCards, () =>
            {
                //Do nothing;
            });
        }
    }

    private string MapToString(Dictionary<string, CardData> map)
    {
        var data = string.Empty;

        foreach (var card in map)
        {
            data += card.Key + ";" + card.Value.FoundCount + Environment.NewLine;
        }
        return data;
    }

    private string MapToJSON(Dictionary<string, CardData> map)
    {
        var data = new JSONClass();
        var cards = new JSONArray();
        data.Add("cards", cards);

        foreach (var card in map)
        {            
            var cardAux = new JSONClass();
            cardAux.Add("cardId", new JSONData(card.Value.ID));
            cardAux.Add("foundCount", new JSONData(card.Value.FoundCount));
            // A SimpleJSON array does not store this key; entries are appended and read back by
            // index.
            cards.Add("card", cardAux);
        }
        return data.ToString();
    }
    public void LoadDroppableCards()
    {
        DroppableCards.Clear();
        var configResourceName = "Config/Cards/ActiveCards";
        var configFile = Resources.Load<TextAsset>(configResourceName);
        var playerCardsDoc = new XmlDocument();
        playerCardsDoc.LoadXml(configFile.text);

        XmlNodeList nodeList = playerCardsDoc.GetElementsByTagName("card");
        for (var i = 0; i < nodeList.Count; i++)
        {
            var propertyCollection = nodeList[i].Attributes;
            // One entry per rank point: with card A at rank 3 and B at rank 1, A is picked three
            // times in four. Rank 0 leaves a card out, and a missing or non-numeric rank throws.
            for (var j = 0; j < Convert.ToInt32(propertyCollection.GetNamedItem("rank").Value); j++)
            {
                DroppableCards.Add(new CardInfo(propertyCollection.GetNamedItem("id").Value, I18N.Instance.Get("cards." + propertyCollection.GetNamedItem("id").Value)));
            }
        }
    }

    public List<GameObject> GetCardsForLevel()
    {
        var gameObjects = new List<GameObject>();
        // Each chance is an independent roll, so several cards, even the same one twice, can drop.
        foreach (var cardChance in ItemDropChanceConfig.Instance.CardLevel)
        {
            if (Random.value <= cardChance.Value)
            {
                // Random.value lies in [0,1], so a chance of 1 always drops; int Random.Range
                // excludes the upper bound, so the pool must be non-empty whenever a roll
                // succeeds.
                gameObjects.Add(BuildCard(DroppableCards[Random.Range(0, DroppableCards.Count)]));
            }
           
        }

        return gameObjects;
    }

    public List<GameObject> GetCardsForBoss()
    {
        var gameObjects = new List<GameObject>();
        foreach (var cardChance in ItemDropChanceConfig.Instance.CardBoss)
        {
            if (Random.value <= cardChance.Value)
            {
                gameObjects.Add(BuildCard(DroppableCards[Random.Range(0, DroppableCards.Count)]));
            }

        }

        return gameObjects;
    }



    public GameObject GetDroppableCard(string id)
    {
        for (var i = 0; i < DroppableCards.Count; i++)
        {
            if (DroppableCards[i].ID == id)
            {
                return BuildCard(DroppableCards[i]);
            }
        }
        return null;
    }

    private GameObject BuildCard(CardInfo cardInfo)
    {
        var prefab = Resources.Load<GameObject>("Items/Card");
        var card = GameObject.Instantiate(prefab, new Vector3(-10, -10), Quaternion.identity) as GameObject;

        var cardController = card.GetComponent<CardController>();
        cardController.Card = cardInfo;
        cardController.cardImage.sprite = Resources.Load<Sprite>("Graphics/Cards/" + cardInfo.ID);
        cardController.cardText.text = cardInfo.Name;
        return card;
    }

    /// <summary>
    /// One view per card in the ActiveCards config, in file order, with its found count or 0; found
    /// cards missing from the config are not listed.
    /// </summary>
    public List<CardView> GetMyCards()
    {
        var cardList = new List<CardView>();
        var configResourceName = "Config/Cards/ActiveCards";
        var configFile = Resources.Load<TextAsset>(configResourceName);
        var playerCardsDoc = new XmlDocument();
        playerCardsDoc.LoadXml(configFile.text);

        XmlNodeList nodeList = playerCardsDoc.GetElementsByTagName("card");
        for (var i = 0; i < nodeList.Count; i++)
        {
            var propertyCollection = nodeList[i].Attributes;

            if (FoundCards.ContainsKey(propertyCollection.GetNamedItem("id").Value))
            {
                cardList.Add(new CardView(propertyCollection.GetNamedItem("id").Value, FoundCards[propertyCollection.GetNamedItem("id").Value].FoundCount, I18N.Instance.Get("cards." + propertyCollection.GetNamedItem("id").Value)));
            }
            else
            {
                cardList.Add(new CardView(propertyCollection.GetNamedItem("id").Value, 0, I18N.Instance.Get("cards." + propertyCollection.GetNamedItem("id").Value)));
            }
            

        }
        return cardList;
    }

}
