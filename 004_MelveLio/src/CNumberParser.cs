/*
 * Parses floats and ints from strings with shared static culture and style settings, by default
 * the invariant culture, so results don't depend on the machine's locale; the settings are public
 * and writable, so changing one affects every later call.
 */
using UnityEngine;
using System.Globalization;

/// <summary>
/// Helper class for parsing numbers with a fixed culture and number styles.
/// </summary>
public class CNumberParser
{
    public static CultureInfo CurrentCulture = CultureInfo.InvariantCulture;
    /// <summary>
    /// Thousands separators are not allowed, so "1,5" fails, while " -1.5e3 " parses to -1500.
    /// </summary>
    public static NumberStyles FloatStyle = NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowExponent | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite;
    /// <summary>
    /// No decimal point is allowed here, so "3.0" fails as an integer.
    /// </summary>
    public static NumberStyles IntegerStyle = NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite;

    public static bool TryParseFloat(string s, out float val)
    {
        return float.TryParse(s, FloatStyle, CurrentCulture, out val);
    }

    public static bool TryParseInt(string s, out int val)
    {
        return int.TryParse(s, IntegerStyle, CurrentCulture, out val);
    }
}
