/*
 * Lazily created singleton that keeps a per-device identifier string in PlayerPrefs under one
 * fixed key. GetUniqueDeviceIdentifier returns the stored value when it is present and not
 * excluded. Otherwise it builds a new one from device info, the current time, two random numbers
 * and a salt, optionally SHA-512 hashed, and stores it. The Identifier property reads and writes
 * that same key directly.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class UniqueIdentifier
{
  private static UniqueIdentifier s_Instance;
  private static readonly RNGCryptoServiceProvider s_Random = new RNGCryptoServiceProvider();
  private readonly List<string> m_ExcludedIdentifiers = new List<string>();

  public static UniqueIdentifier Instance
  {
    get
    {
      UniqueIdentifier uniqueIdentifier = s_Instance;
      if (uniqueIdentifier == null)
      {
        uniqueIdentifier = new UniqueIdentifier();
        s_Instance = uniqueIdentifier;
      }
      return uniqueIdentifier;
    }
  }

  public string Identifier
  {
    get
    {
      return LoadIdentifier();
    }
    set
    {
      SaveIdentifier(value);
    }
  }

  private UniqueIdentifier()
  {
  }

  public void DeleteIdentifier()
  {
    if (!PlayerPrefs.HasKey("RALDARIXMobile_SSID"))
      return;
    string mfzmobileSsid = "RALDARIXMobile_SSID";
    PlayerPrefs.DeleteKey(mfzmobileSsid);
  }

  public string GetUniqueDeviceIdentifier(bool hash, string salt)
  {
    string identifier = LoadIdentifier();
    // An identifier on the exclusion list is blanked so that it falls through to regeneration
    // below.
    if (!IsAllowedIdentifier(identifier))
      identifier = string.Empty;
    if (!string.IsNullOrEmpty(identifier))
      return identifier;
    string str = GenerateIdentifier(hash, salt);
    SaveIdentifier(str);
    return str;
  }

  private static int NextRandom()
  {
    byte[] bytes = new byte[4];
    s_Random.GetBytes(bytes);
    // The modulo gives 0 to 99999997, so results range from 1 to 99999998.
    return 1 + (int) (BitConverter.ToUInt32(bytes, 0) % 99999998u);
  }

  private static string GenerateIdentifier(bool hash, string salt)
  {
    // The two random numbers are joined with no separator between them.
    string str = SystemInfo.deviceUniqueIdentifier + "|" + SystemInfo.deviceModel + "|" + SystemInfo.operatingSystem + "|" + DateTime.Now + "|" + NextRandom() + NextRandom() + "|" + salt;
    // Hashing turns the 64-byte SHA-512 digest into 128 uppercase hex characters once the dashes
    // from BitConverter are removed.
    if (hash)
      str = BitConverter.ToString(new SHA512Managed().ComputeHash(Encoding.ASCII.GetBytes(str))).Replace("-", string.Empty);
    return str;
  }

  private static string LoadIdentifier()
  {
    // A missing key reads as empty, which GetUniqueDeviceIdentifier treats as no stored
    // identifier.
    if (!PlayerPrefs.HasKey("RALDARIXMobile_SSID"))
      return string.Empty;
    return PlayerPrefs.GetString("RALDARIXMobile_SSID");
  }

  private static void SaveIdentifier(string identifier)
  {
    string mfzmobileSsid = "RALDARIXMobile_SSID";
    string str = identifier;
    PlayerPrefs.SetString(mfzmobileSsid, str);
  }

  private bool IsAllowedIdentifier(string identifier)
  {
    bool isAllowed = true;
    for (int index = 0; index < this.m_ExcludedIdentifiers.Count; ++index)
    {
      if (identifier == this.m_ExcludedIdentifiers[index])
      {
        isAllowed = false;
        break;
      }
    }
    return isAllowed;
  }
}
