/*
 * Drives a test taunt scene from inspector fields. StartTauntScene loads localized continue texts
 * from XML, spawns the scene prefab and shows the enemy's first line. Each
 * HandleNextTauntSceneText call, reached through the view's StartLevelPlaying, advances
 * tauntTextCounter to the next line. Awake also pauses game time.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class TauntSceneTestController : MonoBehaviour
{
    public string enemy;
    public string language;
    public int conversationNumber;
    
    [Header("Prefab")]
    public GameObject tauntScenePrefab;

    private GameObject tauntSceneGO;
	private TauntSceneTest tauntScene;  

    public static TauntSceneTestController Instance { get; private set; }

    private int tauntTextCounter;

    private List<string> continueTexts; 
    
    void Awake()
    {
        // The first instance becomes Instance; later ones leave it unchanged but still set the
        // time scale to zero.
        if (Instance == null)
        {
            Instance = this;
        }

        Time.timeScale = 0;
    }

    public void StartTauntScene()
    {
        I18N.Instance.SetLanguage(language);

        if(tauntSceneGO)
        {
            Destroy(tauntSceneGO);
        }

        var text = Resources.Load("Config/TauntScene/TauntTextContinueMessages") as TextAsset;

		var xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(text.text);

        var nodeList = xmlDoc.GetElementsByTagName("text");

        continueTexts = new List<string>();

        for (int i = 0; i < nodeList.Count; i++)
        {
            continueTexts.Add(I18N.Instance.Get(nodeList[i].InnerText));
        }

        tauntSceneGO = Instantiate(tauntScenePrefab);
        tauntScene = tauntSceneGO.GetComponent<TauntSceneTest>();
        tauntTextCounter = 0;
        tauntScene.characterImage.sprite = TauntSceneUtil.Instance.GetTauntSceneImage(enemy);

        try
        {
            TauntSceneUtil.Instance.SetTauntSceneText(enemy, conversationNumber);

            tauntScene.CurrentLevel = 1;
            tauntScene.bossName.text = this.enemy;

            this.handleTauntSceneText();
            tauntScene.StartAnimations();
        }
        catch(System.NullReferenceException)
        {
            // A NullReferenceException anywhere in this setup discards the half-built scene
            // instead of leaving it on screen.
            Destroy(tauntSceneGO);
        }
    }

    void handleTauntSceneText () {
        tauntScene.speechBubbleText.text = TauntSceneUtil.Instance.Texts[tauntTextCounter];

        // Lines before the last get a random continue text. The last line gets the default text,
        // and the scene is destroyed 0.5 s later.
        if (tauntTextCounter < TauntSceneUtil.Instance.Texts.Count-1)
        {
            tauntScene.buttonText.text = continueTexts[Random.Range(0, continueTexts.Count)].ToUpper();
        }
        else
        {
            tauntScene.buttonText.text = I18N.Instance.Get("taunscene.continues.default");
            Destroy(tauntSceneGO, 0.5f);
        }
    }

    public void HandleNextTauntSceneText()
    {
        tauntTextCounter++;

        // A counter equal to Texts.Count means the last line has been passed, so the scene is
        // removed and its reference cleared.
        if(tauntTextCounter == TauntSceneUtil.Instance.Texts.Count)
        {
            Destroy(tauntSceneGO);
            tauntSceneGO = null;
        }
        else
        {
            this.handleTauntSceneText();
        }
    }
}
