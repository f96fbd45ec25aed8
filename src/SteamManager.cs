using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using System.Collections;
using Steamworks;

//
//  SteamAPI Behaviour Component
//
//  Also provides an OnDestroy which is the only place
//  SteamAPI_Shutdown should ever be called.
//

[DisallowMultipleComponent]
class SteamManager : MonoBehaviour
{
    /// <summary>
    /// When false, Awake, OnEnable and Update do nothing and IsOffline always reports offline.
    /// </summary>
    public bool useSteam = false;

	Steamworks.SteamLeaderboard_t m_SteamLeaderboard;

    Steamworks.CallResult<Steamworks.LeaderboardFindResult_t> LeaderboardFindResult;
    Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t> LeaderboardScoreUploaded;
	protected Steamworks.Callback<Steamworks.GameOverlayActivated_t> m_GameOverlayActivated;

	List<OverlayObserver> overlayObservers = new List<OverlayObserver>();

	public static SteamManager Instance
    {
        get
        {
			// With nothing registered, a fresh component is created and kept; its useSteam starts
			// false, so it skips Steam setup.
			return s_instance ?? (s_instance = new GameObject("SteamManager").AddComponent<SteamManager>());
        }
    }

    public bool OverlayActive { get; private set; }

    /// <summary>
    /// Static so it outlives the instance; it is set only after Init and the leaderboard lookup
    /// have been started.
    /// </summary>
    protected static bool s_EverInitialized = false;

    static SteamManager s_instance;

    bool m_bInitialized = false;

    /// <summary>
    /// Reads through Instance, so asking this can create a manager object.
    /// </summary>
    public static bool Initialized
    {
        get
        {
			return SteamManager.Instance.m_bInitialized;
        }
    }

    Steamworks.SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook = null;

    static void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
    {
        Debug.LogWarning(pchDebugText);
    }

    void Awake()
    {
        if (useSteam)
        {
            // Only one instance of SteamManager at a time!
            if (s_instance != null)
            {
				// A second manager removes itself, leaving the first one to run callbacks and shut
				// down.
				Destroy(gameObject);
                return;
            }
            s_instance = this;

            if (s_EverInitialized)
            {
                // This is almost always an error.
                // The most common case where this happens is when SteamManager gets destroyed because of Application.Quit(),
                // and then some Steamworks code in some other OnDestroy gets called afterwards, creating a new SteamManager.
                // You should never call Steamworks functions in OnDestroy, always prefer OnDisable if possible.
                throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
            }

            // We want our SteamManager Instance to persist across scenes.
            DontDestroyOnLoad(gameObject);

            if (!Packsize.Test())
            {
                Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
            }

            if (!DllCheck.Test())
            {
                Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
            }

            try
            {
                // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
                // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
				var angryCardsAppId = new AppId_t(0u);

				// True means Steam will start the game itself, so this process quits at once.
				if (SteamAPI.RestartAppIfNecessary(angryCardsAppId))
                {
                    Application.Quit();
                    return;
                }
            }
            catch (System.DllNotFoundException e)
            { // We catch this exception here, as it will be the first occurence of it.
                Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

                Application.Quit();
                return;
            }



            // Initializes the Steamworks API.
            // If this returns false then this indicates one of the following conditions:
            // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
            // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inserted-as-text]steam_appid.txt[/code-inserted-as-text] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inserted-as-text]steam_appid.txt[/code-inserted-as-text] file.
            // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
            // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
            // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
            // Valve's documentation for this is located here:
            // https://partner.steamgames.com/documentation/bootstrap_error
            m_bInitialized = SteamAPI.Init();
            if (!m_bInitialized)
            {
                Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
                return;
            }

            // The call results must exist before the leaderboard lookup is handed to one of them.
            LeaderboardFindResult = CallResult<Steamworks.LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
            LeaderboardScoreUploaded = CallResult<Steamworks.LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);

			m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

            SteamAPICall_t resultHandle = Steamworks.SteamUserStats.FindLeaderboard("Global Leaderboard");
            // Resolved later by RunCallbacks in Update; until then m_SteamLeaderboard holds its
            // default handle.
            LeaderboardFindResult.Set(resultHandle, null);

            // A failed Init returns above, so this stays false and Shutdown is skipped.
            s_EverInitialized = true;
        }
    }

	public void AddObserver(OverlayObserver observer)
	{
		overlayObservers.Add(observer);
	}

	public void RemoveObserver(OverlayObserver observer)
	{
		overlayObservers.Remove(observer);
	}


    public bool IsOffline()
    {
        // Short-circuits, so no Steamworks call is made when useSteam is false.
        return !useSteam || SteamFriends.GetPersonaState() == EPersonaState.k_EPersonaStateOffline;
    }

    public bool UseCloud()
    {
        // Cloud is used only when both the account setting and the app setting allow it.
        return SteamRemoteStorage.IsCloudEnabledForAccount() && SteamRemoteStorage.IsCloudEnabledForApp();
    }

	private void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
		var eventSystem = EventSystem.current;

		if (pCallback.m_bActive != 0) {
			Debug.Log("Steam Overlay has been activated");
			StopCoroutine("DeactivateOverlayDelayed");
		    this.OverlayActive = true;
			for (int i = 0; i < overlayObservers.Count; i++) {
				// Null entries are skipped, not removed.
				if (overlayObservers[i] != null) {
					overlayObservers[i].OverlayActivated();
				}
			}
		} else {
			Debug.Log("Steam Overlay has been closed");

		    // OverlayActive stays true for 0.1 seconds after closing, while observers hear of the
		    // close at once.
		    this.StartCoroutine("DeactivateOverlayDelayed");

			for (int i = 0; i < overlayObservers.Count; i++) {
				if (overlayObservers[i] != null) {
					overlayObservers[i].OverlayDeactivated();
				}
			}
		}
	}

    IEnumerator DeactivateOverlayDelayed()
    {
        yield return new WaitForSeconds(0.1f);
        this.OverlayActive = false;
    }

    public void UploadSteamScore(int score)
    {
        // The score itself is the single detail entry; the count of 1 below must match this
        // array's length.
        int[] details = { score };
        var hSteamLeaderboard = m_SteamLeaderboard;
        var hSteamAPICall =
            SteamUserStats.UploadLeaderboardScore(
                hSteamLeaderboard, 
                ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest,
                score,
                details,
                1
            );
        // The result arrives through RunCallbacks and is only logged.
        LeaderboardScoreUploaded.Set(hSteamAPICall, null);
    }

    void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        UnityEngine.Debug.Log("[" + LeaderboardFindResult_t.k_iCallback + " - LeaderboardFindResult] - " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_bLeaderboardFound);
        // The handle is kept only when found; otherwise uploads go to the default handle.
        if (pCallback.m_bLeaderboardFound != 0)
			m_SteamLeaderboard = pCallback.m_hSteamLeaderboard;
    }

    void OnEnable()
    {
        if (useSteam)
        {
            // Registers this component when nothing else has, even if Awake returned early.
            if (s_instance == null)
            {
                s_instance = this;
            }

            if (!m_bInitialized)
                return;

            // Set once, and the delegate stays in a field so it is not collected while native code
            // still holds it.
            if (m_SteamAPIWarningMessageHook == null)
            {
                // Set up our callback to recieve warning messages from Steam.
                // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
                m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
                SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
            }
        }
    }

    void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
    {
		UnityEngine.Debug.Log("[" + LeaderboardScoreUploaded_t.k_iCallback + " - LeaderboardScoreUploaded] - " + pCallback.m_bSuccess + " --  IOFailure " + bIOFailure + " -- " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_nScore + " -- " + pCallback.m_bScoreChanged + " -- " + pCallback.m_nGlobalRankNew + " -- " + pCallback.m_nGlobalRankPrevious);
    }

    // OnApplicationQuit gets called too early to shutdown the SteamAPI.
    // Because the SteamManager should be persistent and never disabled or destroyed we can shutdown the SteamAPI here.
    // Thus it is not recommended to perform any Steam-related work in OnDestroy or OnApplicationQuit, do them in OnDisable.
    // Note that OnDestroy is not guaranteed to be called on quit!
    void OnDestroy()
    {
        // Only the registered instance shuts the API down; removed duplicates skip it.
        if (s_instance != this)
            return;

        s_instance = null;

        // Shutdown is paired only with a successful Init.
        if (!m_bInitialized)
            return;

        SteamAPI.Shutdown();
    }

    void Update()
    {
        if (useSteam)
        {
            // Without this per-frame call, none of the call results or the overlay callback ever
            // fire.
            if (!m_bInitialized)
                return;

            // Run Steam client callbacks
            SteamAPI.RunCallbacks();
        }
    }
}
