// Stand-in for Steamworks.NET (the Steam client). RestartAppIfNecessary answers true, as for a
// process that Steam did not start, so SteamManager's start-up check quits. The other calls answer
// as a signed-in client with one user and record what they are asked in SteamAPI.Asked.
using System;
using System.Collections.Generic;
using System.Text;

namespace Steamworks
{
	public struct AppId_t { public uint m_AppId; public AppId_t(uint id) { m_AppId = id; } public override string ToString() { return m_AppId.ToString(); } }
	public struct SteamAPICall_t { public ulong m_SteamAPICall; public override string ToString() { return m_SteamAPICall.ToString(); } }
	public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; public override string ToString() { return m_SteamLeaderboard.ToString(); } }
	public struct AccountID_t { public uint m_AccountID; public override string ToString() { return m_AccountID.ToString(); } }
	public struct CSteamID { public AccountID_t accountId; public AccountID_t GetAccountID() { return accountId; } }

	public struct LeaderboardFindResult_t { public const int k_iCallback = 1104; public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }
	public struct LeaderboardScoreUploaded_t
	{
		public const int k_iCallback = 1106;
		public byte m_bSuccess, m_bScoreChanged;
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public int m_nScore, m_nGlobalRankNew, m_nGlobalRankPrevious;
	}
	public struct GameOverlayActivated_t { public const int k_iCallback = 331; public byte m_bActive; }

	public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodNone, k_ELeaderboardUploadScoreMethodKeepBest, k_ELeaderboardUploadScoreMethodForceUpdate }
	public enum EPersonaState { k_EPersonaStateOffline, k_EPersonaStateOnline }
	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	public static class SteamAPI
	{
		/// <summary>Every call asked of the stand-in, in order.</summary>
		public static readonly List<string> Asked = new List<string>();
		internal static void Ask(string what) { Asked.Add(what); }
		public static bool RestartAppIfNecessary(AppId_t id) { Ask("RestartAppIfNecessary " + id); return true; }
		public static bool Init() { Ask("Init"); return true; }
		/// <summary>
		/// Does nothing in this stub, so no CallResult or Callback delegate is ever invoked; in
		/// Steamworks.NET this call dispatches the pending callbacks and call results.
		/// </summary>
		public static void RunCallbacks() { }
		public static void Shutdown() { Ask("Shutdown"); }
	}
	public static class Packsize { public static bool Test() { return true; } }
	public static class DllCheck { public static bool Test() { return true; } }
	public static class SteamClient { public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t hook) { } }

	public static class SteamUser
	{
		public static CSteamID GetSteamID() { return new CSteamID { accountId = new AccountID_t { m_AccountID = 4242 } }; }
	}
	public static class SteamFriends
	{
		public static string GetPersonaName() { return "SteamPlayer"; }
		public static EPersonaState GetPersonaState() { return EPersonaState.k_EPersonaStateOnline; }
		public static void ActivateGameOverlay(string dialog) { SteamAPI.Ask("ActivateGameOverlay " + dialog); }
	}
	public static class SteamRemoteStorage
	{
		/// <summary>
		/// Both cloud checks answer false for any account, so Steam Cloud always reads as switched
		/// off.
		/// </summary>
		public static bool IsCloudEnabledForAccount() { return false; }
		public static bool IsCloudEnabledForApp() { return false; }
	}
	public static class SteamUserStats
	{
		public static SteamAPICall_t FindLeaderboard(string name) { SteamAPI.Ask("FindLeaderboard " + name); return new SteamAPICall_t(); }
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t board, ELeaderboardUploadScoreMethod method, int score, int[] details, int count)
		{
			SteamAPI.Ask("UploadLeaderboardScore " + score);
			return new SteamAPICall_t();
		}
		public static bool SetAchievement(string name) { SteamAPI.Ask("SetAchievement " + name); return true; }
		public static bool StoreStats() { SteamAPI.Ask("StoreStats"); return true; }
	}

	public class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);
		APIDispatchDelegate func;
		public static CallResult<T> Create(APIDispatchDelegate func = null) { return new CallResult<T> { func = func }; }
		/// <summary>
		/// Keeps a new delegate but ignores the call handle and never answers; in Steamworks.NET
		/// the delegate runs once the call completes.
		/// </summary>
		public void Set(SteamAPICall_t call, APIDispatchDelegate func = null) { if (func != null) this.func = func; }
	}
	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);
		DispatchDelegate func;
		public static Callback<T> Create(DispatchDelegate func) { return new Callback<T> { func = func }; }
	}
}
