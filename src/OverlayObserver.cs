/// <summary>
/// Told by SteamManager when the Steam overlay opens or closes.
/// </summary>
public interface OverlayObserver
{
    void OverlayActivated();
    void OverlayDeactivated();
}
