/// <summary>
/// The signed-in player: a manual or Steam user, or the placeholder with ID -1.
/// </summary>
public class UserInfo
{
    public UserInfo(int userID, string userName, LoginMode mode, string alias, bool isOnline)
    {
        UserID = userID;
        UserName = userName;
        Mode = mode;
        Alias = alias;
        IsOnline = isOnline;
    }

    public int UserID { get; private set; }
    public string UserName { get; private set; }
    public LoginMode Mode { get; private set; }
    public string Alias { get; private set; }
    public bool IsOnline { get; set; }

    /// <summary>
    /// One instance per mode, so modes compare by reference; ToString gives the name that
    /// GetByString reads back, and an unknown name gives null.
    /// </summary>
    public class LoginMode
    {
        public static readonly LoginMode Manual = new LoginMode("Manual");
        public static readonly LoginMode Steamworks = new LoginMode("Steamworks");

        private readonly string name;

        private LoginMode(string name)
        {
            this.name = name;
        }

        public static LoginMode GetByString(string name)
        {
            if (name == Manual.name)
            {
                return Manual;
            }
            if (name == Steamworks.name)
            {
                return Steamworks;
            }
            return null;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
