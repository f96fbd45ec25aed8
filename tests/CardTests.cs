using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class CardTests : Harness
{
    static string Decrypted(string file) { return EncryptionUtil.Decrypt(FileAccessUtil.ReadAllText(file)); }

    static string ServerCards(int userId)
    {
        using (var http = new System.Net.Http.HttpClient())
            return http.GetStringAsync(BackendService.GetBaseDomain() + "/cards/" + userId).Result.Replace(" ", "");
    }

    [Fact]
    public void APickedUpCardIsCountedWrittenEncryptedAndPostedToTheServer()
    {
        Start(online: true, beforeStart: () => { PlayerPrefs.SetInt("PlayedGames", 9); ManualUser(7, "Anna"); });
        Run("wait 7", "click startGameButton", "wait 1", "click startNormalGameBtn", "wait 5");
        while (Game.CurrentGamePhase == GamePhase.TauntScene) Run("click continueBtn");
        Run("wait 3");
        // An id that names no card spawns no CardController, which the next assertion checks.
        Spawn("cnone");
        Assert.Empty(Object.FindObjectsOfType<CardController>());
        Spawn("ccard02");
        Run("mouse 960 560 0 2", "wait 1");
        Assert.Equal(1, CardsService.Instance.FoundCards["card02"].FoundCount);
        Assert.Contains("\"cardId\":\"card02\",\"foundCount\":\"1\"", Decrypted("playerCards_7.txt").Replace(" ", ""));
        Assert.Contains("\"cardId\":\"card02\",\"foundCount\":1", ServerCards(7));
        // One more second lets the picked-up card object disappear from the room.
        Run("wait 1");
        Assert.Empty(Object.FindObjectsOfType<CardController>());
    }

    [Fact]
    public void TheCardsScreenSyncsWithTheServerShowsFoundCardsAndZoomsIntoOne()
    {
        Start(online: true, beforeStart: () =>
        {
            ManualUser(7, "Anna");
            FileAccessUtil.WriteAllText("playerCards_7.txt", EncryptionUtil.Encrypt("{\"cards\":[{\"cardId\":\"card02\",\"foundCount\":\"2\"}]}"));
        });
        // The server is given card03 while the local file holds only card02, so opening the screen
        // must merge both ways: both are shown, the file gains card03 and the server gains card02.
        using (var http = new System.Net.Http.HttpClient())
            http.PostAsync(BackendService.GetBaseDomain() + "/cards/7", new System.Net.Http.StringContent(EncryptionUtil.Encrypt("{\"cards\":[{\"cardId\":\"card03\",\"foundCount\":\"3\"}]}"))).Wait();
        Run("wait 7", "click cardsButton", "wait 2");
        var cards = Engine.Find("cardsTable").GetComponentsInChildren<HighlightableCard>();
        Assert.Equal(CardsService.Instance.GetMyCards().Count, cards.Length);
        Assert.Single(Object.FindObjectsOfType<MenuScreenController>());
        var found = cards.Select(c => c.GetComponent<CardUIController>()).Where(c => c != null).ToList();
        Assert.Equal(new[] { "2", "3" }, found.Select(c => c.cardCount.text));
        // A count of 2 shows the second stack and not the third; the offline test shows a count of
        // 4 turning on the third.
        Assert.True(found[0].stack2.activeSelf && !found[0].stack3.activeSelf);
        Assert.Contains("card03", Decrypted("playerCards_7.txt"));
        Assert.Contains("card02", ServerCards(7));

        // Clicking the first card opens its details at three times the normal scale, with the same
        // text.
        found[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Run("wait 1");
        var menu = Find<MenuScreenController>("MenuScreenController");
        var details = menu.CurrentCardDetails;
        Assert.Equal(new Vector3(3, 3, 0), details.transform.localScale);
        Assert.Equal(found[0].cardText.text, details.cardText.text);
        // Clicking the panel must destroy the details, which turns the Unity object false, and
        // clear the menu's Busy flag.
        Run("click cardDetailsPanel", "wait 1");
        Assert.False(details);
        Assert.False((bool)Field(menu, "Busy"));

        // A card added on the server later must not reach the file when the screen is left and
        // opened again in the same session.
        using (var http = new System.Net.Http.HttpClient())
            http.PostAsync(BackendService.GetBaseDomain() + "/cards/7", new System.Net.Http.StringContent(EncryptionUtil.Encrypt("{\"cards\":[{\"cardId\":\"card04\",\"foundCount\":\"1\"}]}"))).Wait();
        Run("click cardsBackBtn", "wait 2", "click cardsButton", "wait 2");
        Assert.DoesNotContain("card04", Decrypted("playerCards_7.txt"));
    }

    [Fact]
    public void OfflineTheCardsScreenShowsTheLocalFile()
    {
        Start(beforeStart: () =>
        {
            ManualUser(7, "Anna");
            FileAccessUtil.WriteAllText("playerCards_7.txt", EncryptionUtil.Encrypt("{\"cards\":[{\"cardId\":\"card05\",\"foundCount\":\"4\"}]}"));
        });
        Run("wait 7", "click cardsButton", "wait 2");
        var found = Engine.Find("cardsTable").GetComponentsInChildren<CardUIController>();
        Assert.Equal("4", found.Single().cardCount.text);
        Assert.True(found.Single().stack3.activeSelf);
    }
}
