/*
 * Runs the startup login flow. A backend health check decides whether the game is online or
 * offline, and the stored user prefs together with the Steam flag then pick a path. That path
 * either registers the Steam account with UserService, reuses the stored user, or sets a
 * placeholder user with ID -1. Results reach the caller only through the Action callbacks passed
 * to DoLogin, and every path ends by setting ApplicationModel.UserInfo. The user identity lives in
 * the PlayerPrefs keys UserID, UserName, LoginMode and Alias, which are written, deleted and read
 * by the three prefs helpers.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoginController : MonoBehaviour
{
    public LoginController() { }

    /// <summary>
    /// Requests the backend root once the coroutine resumes, and passes true only when WWW reports
    /// no error, which means any failed request is treated as offline.
    /// </summary>
    public IEnumerator DoHealthCheck(Action<bool> callback)
    {
        bool success = false;
        WWW www = new WWW(BackendService.GetBaseDomain() + "/");
        yield return www;
        Debug.Log("HealthCheck: " + www.error);
        callback(www.error == null);
    }

    /// <summary>
    /// Waits for the end of the frame, then starts the health check on this component. That means
    /// the GameObject must stay active, and every outcome callback fires later, after the request
    /// completes. An online new user without Steam gets a placeholder with ID -1 marked online and
    /// is routed to socialRegisterFailed.
    /// </summary>
    public IEnumerator DoLogin(Action socialRegisterFailed, Action socialRegisterSuccess, Action socialLoginFailed, Action socialLoginSuccess, Action manualLoginFailed, Action manualLoginSuccess, Action friendsLoaded)
    {
        yield return new WaitForEndOfFrame();
        StartCoroutine(DoHealthCheck(delegate(bool success)
        {
            if (success)
            {
                Debug.Log("Online");
                if (UserService.Instance.IsNewUser())
                {
                    Debug.Log("New User");

                    if (IsSocialLogin())
                    {
                        Debug.Log("SocialRegister");
                        string steamUsername = Steamworks.SteamFriends.GetPersonaName();
                        Debug.Log("SteamUsername: " + steamUsername + ", SteamUserID: " + Steamworks.SteamUser.GetSteamID().GetAccountID().ToString());
                        // The Steam account ID, as a decimal string, becomes the user name and the
                        // persona name becomes the alias. UserExists counts as success, so
                        // registering an account that is already known logs it in.
                        SaveSocialUserInfo(Steamworks.SteamUser.GetSteamID().GetAccountID().ToString(), GetRightLoginMode(), steamUsername, delegate(BackendService.ErrorType error)
                        {
                            if (error == BackendService.ErrorType.OK || error == BackendService.ErrorType.UserExists)
                            {
                                socialRegisterSuccess();
                            }
                            else
                            {
                                socialRegisterFailed();
                            }
                        });
                    }
                    else
                    {
                        SetUserInfo(-1, null, null, null, true);
                        socialRegisterFailed();
                    }
                }
                else
                {
                    Debug.Log("Existing User");
                    UserInfo userInfo = LoadUserPrefs();
                    userInfo.IsOnline = true;


                    if (IsSocialLogin())
                    {
                        // A stored user name that differs from the current Steam account ID means
                        // another Steam account is using this device. If that registration fails,
                        // the stored identity is deleted rather than kept for the wrong account.
                        if (userInfo.UserName != Steamworks.SteamUser.GetSteamID().GetAccountID().ToString())
                        {
                            Debug.Log("Different User");
                            string steamUsername = Steamworks.SteamFriends.GetPersonaName();
                            SaveSocialUserInfo(Steamworks.SteamUser.GetSteamID().GetAccountID().ToString(), GetRightLoginMode(), steamUsername, delegate (BackendService.ErrorType callbackError)
                            {
                                if (callbackError == BackendService.ErrorType.OK || callbackError == BackendService.ErrorType.UserExists)
                                {
                                    socialRegisterSuccess();
                                }
                                else
                                {
                                    DeleteUserPrefs();
                                    socialRegisterFailed();
                                }
                            });
                        }
                        else
                        {
                            Debug.Log("Same User");
                            var steamUsername = Steamworks.SteamFriends.GetPersonaName();
                            Debug.Log("SteamUsername: " + steamUsername + ", SteamUserID: " + Steamworks.SteamUser.GetSteamID().GetAccountID().ToString());
                            // The same account still registers again to refresh its ID and alias.
                            // A failure here leaves the stored prefs in place.
                            SaveSocialUserInfo(Steamworks.SteamUser.GetSteamID().GetAccountID().ToString(), GetRightLoginMode(), steamUsername, delegate(BackendService.ErrorType error)
                            {
                                if (error == BackendService.ErrorType.OK || error == BackendService.ErrorType.UserExists)
                                {
                                    socialLoginSuccess();
                                }
                                else
                                {
                                    socialLoginFailed();
                                }
                            });
                        }
                    }
                    else
                    {
                        // A stored user who is not using Steam makes no backend call and is simply
                        // marked online.
                        ApplicationModel.UserInfo = userInfo;
                        manualLoginSuccess();
                    }
                }
            }
            else
            {
                Debug.Log("Offline");
                if (UserService.Instance.IsNewUser())
                {
                    Debug.Log("New User");
                    // An offline new user gets cleared prefs and a placeholder with ID -1 marked
                    // offline.
                    DeleteUserPrefs();
                    SetUserInfo(-1, null, null, null, false);
                    socialRegisterFailed();
                }
                else
                {
                    Debug.Log("Existing User");
                    // LoadUserPrefs always returns IsOnline false, and the stored login mode picks
                    // which failure callback runs.
                    ApplicationModel.UserInfo = LoadUserPrefs();
                    if (ApplicationModel.UserInfo.Mode == UserInfo.LoginMode.Manual)
                    {
                        Debug.Log("Manual User");
                        manualLoginFailed();
                    }
                    else
                    {
                        Debug.Log("Social User");
                        socialLoginFailed();
                    }
                }
            }
        }));
    }

    /// <summary>
    /// Reads ApplicationModel.UserInfo.Mode, so it must run after DoLogin has set the user.
    /// </summary>
    public void HandleShowAchievements(Action socialSwitchSuccess, Action socialSwitchFailed, Action friendsLoaded)
    {
        // Do nothing if playing as manual user
        if (ApplicationModel.UserInfo.Mode == UserInfo.LoginMode.Manual) {
            Debug.Log("HandleShowAchievements -> ManualUser");
            return;
        }

        if (SteamManager.Instance.useSteam)
        {
            Debug.Log("HandleShowAchievements -> SocialUser");
            Steamworks.SteamFriends.ActivateGameOverlay("Achievements");
        }
    }

    /// <summary>
    /// On success, the stats, achievements and cards files move from the current user's ID to the
    /// returned ID, and only when the target does not exist yet, so data already saved for the new
    /// ID is never overwritten. For example, with current ID -1 and returned ID 42,
    /// "playerStats_-1.txt" becomes "playerStats_42.txt". Move errors are swallowed, and the
    /// callback always receives the backend result.
    /// </summary>
    private void SwitchToSocialUser(string userName, UserInfo.LoginMode mode, string alias, Action<BackendService.ErrorType> callback)
    {
        UserService.Instance.SaveUserInfo(userName, mode, alias, delegate (int userID, BackendService.ErrorType error)
        {
            // if duplicate, save local and set LoggedIn
            if (error == BackendService.ErrorType.OK || error == BackendService.ErrorType.UserExists)
            {
                // Transfer playerStats file
                // If the info for this userID is unavailable but is for the manual user, it's either a brand new account or no data has been saved in-game yet.
                // Either way it is safe to transfer ownership for these files.
                if (FileAccessUtil.Exists("playerStats_" + ApplicationModel.UserInfo.UserID + ".txt"))
                {
                    try
                    {
                        if (!FileAccessUtil.Exists("playerStats_" + userID + ".txt"))
                        {
                            FileAccessUtil.Move("playerStats_" + ApplicationModel.UserInfo.UserID + ".txt", "playerStats_" + userID + ".txt");
                        }
                    }
                    catch (Exception e){}
                }

                // Transfer playerAchievements file
                if (FileAccessUtil.Exists("playerAchievements_" + ApplicationModel.UserInfo.UserID + ".txt") && !FileAccessUtil.Exists("playerAchievements_" + userID + ".txt"))
                {
                    try
                    {
                        FileAccessUtil.Move("playerAchievements_" + ApplicationModel.UserInfo.UserID + ".txt", "playerAchievements_" + userID + ".txt");
                    }
                    catch (Exception e){}
                }

                // Transfer playerCards file
                if (FileAccessUtil.Exists("playerCards_" + ApplicationModel.UserInfo.UserID + ".txt") && !FileAccessUtil.Exists("playerCards_" + userID + ".txt"))
                {
                    try
                    {
                        FileAccessUtil.Move("playerCards_" + ApplicationModel.UserInfo.UserID + ".txt", "playerCards_" + userID + ".txt");
                    }
                    catch (Exception e){}
                }

                // Prefs and the model are replaced only after the moves, because the moves read
                // the old UserID from ApplicationModel.UserInfo.
                SaveUserPrefs(userID, userName, mode, alias);
                SetUserInfo(userID, userName, mode, alias, true);
            }
            callback(error);
        });
    }

    /// <summary>
    /// Failure leaves the stored prefs untouched but still sets a placeholder with ID -1 marked
    /// online, before the callback runs.
    /// </summary>
    private void SaveSocialUserInfo(string userName, UserInfo.LoginMode mode, string alias, Action<BackendService.ErrorType> callback)
    {
        UserService.Instance.SaveUserInfo(userName, mode, alias, delegate (int userID, BackendService.ErrorType error)
        {
            // if duplicate, save local and set LoggedIn
            if (error == BackendService.ErrorType.OK || error == BackendService.ErrorType.UserExists)
            {
                SaveUserPrefs(userID, userName, mode, alias);
                SetUserInfo(userID, userName, mode, alias, true);
                callback(error);
            } else
            {
                SetUserInfo(-1, null, null, null, true);
                callback(error);
            }

        });
    }

    /// <summary>
    /// LoginMode is stored via ToString and read back through LoginMode.GetByString in
    /// LoadUserPrefs, so both must agree on the text form.
    /// </summary>
    private void SaveUserPrefs(int userID, string userName, UserInfo.LoginMode mode, string alias)
    {
        PlayerPrefs.SetInt("UserID", userID);
        PlayerPrefs.SetString("UserName", userName);
        PlayerPrefs.SetString("LoginMode", mode.ToString());
        PlayerPrefs.SetString("Alias", alias);
        PlayerPrefs.Save();
    }

    private void DeleteUserPrefs()
    {
        PlayerPrefs.DeleteKey("UserID");
        PlayerPrefs.DeleteKey("UserName");
        PlayerPrefs.DeleteKey("LoginMode");
        PlayerPrefs.DeleteKey("Alias");
        PlayerPrefs.Save();
    }

    public UserInfo LoadUserPrefs()
    {
        // Missing keys give ID -1 and a null name and alias. IsOnline is always false here, so
        // callers set it themselves.
        return new UserInfo(PlayerPrefs.GetInt("UserID", -1), PlayerPrefs.GetString("UserName", null), UserInfo.LoginMode.GetByString(PlayerPrefs.GetString("LoginMode")), PlayerPrefs.GetString("Alias", null), false);
    }

    private void SetUserInfo(int userID, string userName, UserInfo.LoginMode mode, string alias, bool isOnline)
    {
        Debug.Log("Set user info for user "+userID);
        ApplicationModel.UserInfo = new UserInfo(userID, userName, mode, alias, isOnline);
    }

    private UserInfo.LoginMode GetRightLoginMode()
    {
        // Reads the same useSteam flag as IsSocialLogin, so the registration paths that
        // IsSocialLogin selects pass Steamworks as the mode.
        if (SteamManager.Instance.useSteam)
        {
            return UserInfo.LoginMode.Steamworks;
        }
        else {
            return UserInfo.LoginMode.Manual;
        }
    }
    private bool IsSocialLogin() {
        return SteamManager.Instance.useSteam;
    }
}
