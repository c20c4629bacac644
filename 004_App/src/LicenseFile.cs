using System;
using System.Globalization;
using Elrofen.Licensing;
using Elrofen.Licensing.DalvatorLicense;

/// <summary>
/// A licence file: the ARTEC document whose Body holds the fields and whose Key is the signature
/// over them. The program holds no key to check that signature with, so IsSignatureValid refuses
/// every file, and with it every licence.
/// </summary>
public sealed class LicenseFile
{
    private readonly ARTEC license;

    public LicenseFile(string path)
    {
        this.license = ARTEC.fromFile(path);
    }

    public string GetHolder()
    {
        return this.license.Body.CustomerInfo;
    }

    public string GetExpiry()
    {
        return this.license.Body.ExpDate;
    }

    public string GetMacAddress()
    {
        return this.license.Body.MachineCode;
    }

    /// <summary>
    /// A signature and the fields the checks read must all be present.
    /// </summary>
    public bool IsWellFormed()
    {
        Body body = this.license.Body;
        return !string.IsNullOrEmpty(this.license.Key) && body != null
            && !string.IsNullOrEmpty(body.ExpDate) && !string.IsNullOrEmpty(body.MachineCode) && !string.IsNullOrEmpty(body.NrOfStudents);
    }

    /// <summary>
    /// No key ships with the program, so no signature can be verified.
    /// </summary>
    public bool IsSignatureValid()
    {
        return false;
    }

    /// <summary>
    /// The licence names one adapter's MAC address, in the form getMacAddress gives.
    /// </summary>
    public bool IsForThisMachine()
    {
        foreach (NetworkInterfaceForLic networkInterface in NetworkInterfaceForLic.getNetworkInterfaces())
        {
            if (networkInterface.getMacAddress().Equals(this.GetMacAddress()))
            {
                return true;
            }
        }
        return false;
    }

    public int GetQuota()
    {
        return int.Parse(this.license.Body.NrOfStudents, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Active until the end of its expiry day; an expiry that is not a date is not active.
    /// </summary>
    public bool IsActive()
    {
        DateTime expiry;
        return DateTime.TryParse(this.GetExpiry(), CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry) && DateTime.Today <= expiry.Date;
    }
}
