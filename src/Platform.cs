/// <summary>
/// The store platform the licence check runs against; LicenseManager starts with None.
/// </summary>
public enum Platform
{
    None,
}
