/*
 * A set of static helpers used across the game. They hash and truncate strings, strip tags, split
 * a price string into amount and symbol, and apply a letter-rotation transform. They also load
 * JSON and XML config through the CDralaviaFileLoader singleton and look up the entry that follows
 * a logic in the CLogicManager list. The helpers keep no state of their own. Both loaders turn
 * every failure into a GameConfigException, so callers can handle bad config in one place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Dralavia.Xml;
using UnityEngine;
using SimpleJSON;
using HarborMaster;

using Debug = UnityEngine.Debug;

public static class CMiscUtils
{
    public static string MD5(string input)
    {
        // Use input string to calculate MD5 hash
        using(System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
        {
            var inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            // The 16-byte digest is hex-encoded, and removing the dashes BitConverter inserts then
            // lowering the case gives a 32-character lowercase string.
            var hashBytes = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            var sb = BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLower();
            return sb;
        }
    }

    public static string TruncateLongString(string str, int maxLength)
    {
        // Returns str unchanged when it is no longer than maxLength; a negative maxLength makes
        // Substring throw.
        return str.Substring(0, Math.Min(str.Length, maxLength));
    }

    /// <summary>
    /// Removes the xml markup.
    /// </summary>
    /// <param name="_str">The _str.</param>
    /// <param name="_replace">The _replace.</param>
    /// <returns></returns>
    public static string RemoveXmlMarkup(string _str, string _replace)
    {
        // Each run from '<' to the next '>' is replaced, so "<b>Hi</b>" with an empty replacement
        // becomes "Hi"; a '<' with no closing '>' stays in the text.
        return Regex.Replace(_str, "<[^>]*>", _replace);
    }

    /// <summary>
    /// Parses the currency string.
    /// </summary>
    /// <param name="_str">The _str.</param>
    /// <param name="_amount">The _amount.</param>
    /// <param name="_currencySymbol">The _currency symbol.</param>
    public static void ParseCurrencyString(string _str, out double _amount, out string _currencySymbol)
    {
        // Both outputs are set first, so an early return or a failed parse leaves amount 0 and an
        // empty symbol.
        _currencySymbol = string.Empty;
        _amount = 0;

        if (string.IsNullOrEmpty(_str))
            return;

        // The symbol is the first run of characters that are not digits, commas or dots: for
        // "$1,234.50" that is "$", and for "12 €" it is " €" with the space.
        Regex regex = new Regex(@"[^0-9,\.]+");
        Match m = regex.Match(_str);
        if (m.Success)
        {
            _currencySymbol = m.Value;
            // The match is the leftmost such run and contains none of the characters before it, so
            // IndexOf finds that same spot; removing it leaves "1,234.50" or "12".
            int startIdx = _str.IndexOf(_currencySymbol);
            _str = (startIdx >= 0) ? _str.Remove(startIdx, _currencySymbol.Length) : _str;
        }

        if (!string.IsNullOrEmpty(_str))
        {
            try
            {
                // NumberStyles.Currency accepts group separators and a decimal point in the
                // current culture; other leftover characters make Parse throw, which is logged and
                // leaves the amount at 0.
                _amount = double.Parse(_str, NumberStyles.Currency);
            }
            catch (System.Exception e)
            {
                CDralaviaDebug.LogError("Error Parsing currency: " + e.ToString());
            }
        }
    }

    /// <summary>
    /// Loads a json file from given path.
    /// </summary>
    /// <param name="_path">The _path.</param>
    /// <returns>Parsed JSON Object</returns>
    public static JSONNode LoadJSONFromFile(string _path)
    {
        TextAsset myFile = null;
        // A null result from the loader is reported as a missing file.
        myFile = CSingleton<CDralaviaFileLoader>.GetInstance().LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.PREFER_ASSETBUNDLE, _path, typeof(TextAsset));
        if (myFile == null)
        {
            throw new GameConfigException("File not found: " + _path);
        }

        Stream stream = new MemoryStream(myFile.bytes);
        StreamReader sr = new StreamReader(stream, Encoding.UTF8);

        // A null parse result counts as invalid JSON, so callers get either a usable node or an
        // exception.
        JSONNode jsonNode = JSON.Parse(sr.ReadToEnd());

        if (jsonNode == null)
        {
            throw new GameConfigException("File content is no valid json: " + _path);
        }

        return jsonNode;
    }

    /// <summary>
    /// load and parse an xml file from disk
    /// </summary>
    /// <param name="_Path"></param>
    /// <returns></returns>
    /// <exception cref="GameConfigException"></exception>
    public static XmlNode LoadXmlFromFile(string _Path)
    {
        CDralaviaDebug.Log("Loading xml: " + _Path);
        XmlDocument myDocument = null;
        try
        {
            myDocument = CSingleton<CDralaviaFileLoader>.GetInstance().LoadXmlFile(_Path);
        }
        catch (Exception exception)
        {
            // Loader errors are rethrown with the path, keeping the original as the inner
            // exception.
            throw new GameConfigException("Error loading xml " + _Path, exception);
        }

        // A document without a root element is also treated as a failed load.
        if(myDocument == null || myDocument.DocumentElement == null)
        {
            throw new GameConfigException("Error loading xml: " + _Path);
        }

        return myDocument.DocumentElement;

    }

    /// <summary>defines the game`s own signature for encipherment</summary>
    public static string Calculate(string _src)
    {
        const string CHAR_SEQ = "ABCDEFGHIJKLMNOPQRSTUVWXYZABCDEFGHIJKLMabcdefghijklmnopqrstuvwxyzabcdefghijklm";

        char[] original = _src.ToCharArray();
        string encrypted = string.Empty;

        for(int i = 0; i < original.Length; i++)
        {
            char c = original[i];

            // IndexOf returns the first occurrence, so uppercase letters sit at 0 to 25 and
            // lowercase at 39 to 64; characters not in the sequence, such as digits or spaces, are
            // left out of the result.
            int charMap = CHAR_SEQ.IndexOf(c);
            if(charMap > -1)
            {
                // Shifts 13 places: 'A' at 0 becomes 13, 'N'; 'Z' at 25 becomes 38, in the
                // repeated uppercase tail, giving 'M'; 'a' at 39 becomes 52, 'n'. The highest
                // reachable index is 77, so the modulo never wraps.
                charMap = (charMap + 15 - 2) % 78;
                c = CHAR_SEQ[charMap];
                encrypted += c;
            }
        }
        return encrypted;
    }


    // find the logic that follows the given logic in the logic list
    public static CLogic FindChildLogic(CLogic _Logic)
    {
        // The walk starts at the tail, so if the logic is in the list more than once, its last
        // occurrence decides the answer.
        for (LinkedListNode<CLogic> logicNode = CLogicManager.Instance.LogicList.Last; logicNode != null; logicNode = logicNode.Previous)
        {
            CLogic l = logicNode.Value;

            if (_Logic == l)
            {
                // Null is returned both when the logic is the last entry and, after the loop, when
                // it is not in the list.
                if (logicNode.Next != null)
                    return logicNode.Next.Value;

                return null;
            }
        }

        return null;
    }
}
