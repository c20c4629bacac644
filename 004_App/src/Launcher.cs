/// <summary>
/// The window that opens the login; it keeps the user level the login hands it.
/// </summary>
public class Launcher
{
    private LicenseInfo userLevel;

    public void ChangeUserLevel(LicenseInfo level)
    {
        this.userLevel = level;
    }
}
