/// <summary>
/// A user level that the login grants; Admin is the one the admin login gives.
/// </summary>
public sealed class LicenseInfo
{
    public static readonly LicenseInfo Admin = new LicenseInfo();
}
