using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;               // used to convert string to bytes using UTF8
using System.IO;                 // used for writing to/reading from a stream
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Reflection;

/// <summary>
/// Common utilities that help with common tasks
/// </summary>
public class CUtils {

    private static float unaffectedTimeDelta = 0.0f;
    
    private static float previousRealTime = 0.0f;

    /// <summary>
    /// Add a System prefix to a string
    /// </summary>
    public static string GetSystemStringPrefix(string _str)
    {
        // The "!" marker is prepended; the argument is not modified by reference.
        _str = "!" + _str;
        return _str;
    }
    
    /// <summary>
    /// Gets all the rows of a string; Splits on '\n'
    /// </summary>
    public static string[] GetRowString(string _text)
    {
        // With "\r\n" line endings, each row keeps a trailing '\r'. An empty input yields one
        // empty element.
        return _text.Split('\n');
    }
    
    /// <summary>
    /// Gets all the elements of a string; Splits on ';'
    /// </summary>
    public static string[] GetElementString(string _element)
    {
        return _element.Split(';');
    }
    
    /// <summary>
    /// Splits on ':'
    /// </summary>
    public static string[] GetElementValue(string _elementValue)
    {
        return _elementValue.Split(':');
    }
    
    /// <summary>
    /// Gets a random string of the given length using the allowed characters
    /// </summary>
    public static string GetRandomString(char[] allowedCharacters, int length)
    {
        // Generate a priv key
        RNGCryptoServiceProvider prng = new RNGCryptoServiceProvider();
        // Each character uses 4 fresh random bytes reduced modulo the number of allowed
        // characters. An empty allowedCharacters array makes the modulo throw
        // DivideByZeroException, and a length of 0 returns an empty string.
        byte[] randomBytes = new byte[4];
        string privKey = string.Empty;
        for (int i = 0; i < length; i++)
        {
            prng.GetBytes(randomBytes);
            int index = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)allowedCharacters.Length);
            privKey += allowedCharacters[index].ToString();
        }
        
        return privKey;
    }

    /// <summary>
    /// Gets a random string of the given length of letters and digits
    /// </summary>
    public static string GetRandomAlphaNumericString(int length)
    {
        return GetRandomString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".ToCharArray(), length);
    }
    
    /// <summary>
    /// Determine if a string is a valid email address
    /// </summary>
    public static bool IsValidEmail(string email)
    {
        // The pattern has no ^ or $ anchors, so this returns true when any substring of the input
        // matches. Only lowercase letters appear in the character classes and no ignore-case
        // option is passed, so an address written only in capitals does not match.
        return Regex.IsMatch(email, @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?"); 
    }
    
    /// <summary>
    /// Compute the MD5 sum of a String and return as
    /// another string
    /// </summary>
    public static string MD5Sum(string strToEncrypt)
    {
        // Setup
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = string.Empty;
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, so 0x0A gives "0a". The 16-byte MD5
            // digest yields 32 characters.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        // Pad the string to 32 characters
        return hashString.PadLeft(32, '0');
    }

    /// <summary>
    /// Swap bytes in place in an Array
    /// </summary>
    public static byte[] ReverseBytes(byte[] inArray)
    {
        // The array passed in is reversed in place and the same instance is returned. Every
        // ToBigEndian or BigToLocalEndian call on a little-endian platform therefore also changes
        // the caller's buffer.
        byte temp;
        int highCtr = inArray.Length - 1;
    
        for (int ctr = 0; ctr < inArray.Length / 2; ctr++) {
            temp = inArray[ctr];
            inArray[ctr] = inArray[highCtr];
            inArray[highCtr] = temp;
            highCtr -= 1;
        }
        
      return inArray;
    }
    
    /// <summary>
    /// Order a byte array so that it will be in Big Endian order [platform freindly]
    /// </summary>
    public static byte[] ToBigEndian(byte[] _Data)
    {
        if(BitConverter.IsLittleEndian)
        {
            return ReverseBytes(_Data);
        }
        else
        {
            return _Data;
        }
    }
    
    /// <summary>
    /// Assuming a byte array was ordered in big endian, this function will re-order it to whatever the
    /// platform endian is to preserve the integrity of the original value
    /// </summary>
    public static byte[] BigToLocalEndian(byte[] _Data)
    {
        // Reversing is its own inverse, which is why this is the same operation as ToBigEndian.
        if(BitConverter.IsLittleEndian)
        {
            return ReverseBytes(_Data);
        }
        else
        {
            return _Data;
        }
    }
    
    /// <summary>
    /// Get a Long from the big endian array
    /// </summary>
    public static long FromBigEndianArrayLong(byte[] _Data)
    {
        byte[] tmp = BigToLocalEndian(_Data);
        return BitConverter.ToInt64(tmp, 0);
    }

    /// <summary>
    /// Get an Int from the big endian array
    /// </summary>
    public static int FromBigEndianArrayInt(byte[] _Data)
    {
        byte[] tmp = BigToLocalEndian(_Data);
        return BitConverter.ToInt32(tmp, 0);
    }
    
    /// <summary>
    /// Get a UInt from the big endian array
    /// </summary>
    public static uint FromBigEndianArrayUInt(byte[] _Data)
    {
        byte[] tmp = BigToLocalEndian(_Data);
        return BitConverter.ToUInt32(tmp, 0);
    }
    
    /// <summary>
    /// Get a Short from the big endian array
    /// </summary>
    public static short FromBigEndianArrayShort(byte[] _Data)
    {
        byte[] tmp = BigToLocalEndian(_Data);
        return BitConverter.ToInt16(tmp, 0);
    }
    
    /// <summary>
    /// Get a UShort from the big endian array
    /// </summary>
    public static ushort FromBigEndianArrayUShort(byte[] _Data)
    {
        byte[] tmp = BigToLocalEndian(_Data);
        return BitConverter.ToUInt16(tmp, 0);
    }
    
    /// <summary>
    /// Get a Byte from a big endian array
    /// </summary>
    public static byte FromBigEndianArrayByte(byte[] _Data)
    {
        // A single byte has no byte order, so no reordering is done.
        return _Data[0];
    }
    
    /// <summary>
    /// Get a Bool from the big endian array
    /// </summary>
    public static bool FromBigEndianArrayBool(byte[] _Data)
    {
        byte[] tmp = BigToLocalEndian(_Data);
        return BitConverter.ToBoolean(tmp, 0);
    }
    
    /// <summary>
    /// Get a Character from the big endian array
    /// </summary>
    public static char FromBigEndianArrayChar(byte[] _Data)
    {
        byte[] tmp = BigToLocalEndian(_Data);
        return BitConverter.ToChar(tmp, 0);
    }
    
    /// <summary>
    /// Get a Float from the big endian array
    /// </summary>
    public static float FromBigEndianArrayFloat(byte[] _Data)
    {
        byte[] tmp = BigToLocalEndian(_Data);
        return BitConverter.ToSingle(tmp, 0);
    }
    
    /// <summary>
    /// Get a Double from the big endian array
    /// </summary>
    public static double FromBigEndianArrayDouble(byte[] _Data)
    {
        byte[] tmp = BigToLocalEndian(_Data);
        return BitConverter.ToDouble(tmp, 0);
    }
    
    /// <summary>
    /// Convert a Long to it's big endian byte array representation
    /// </summary>
    public static byte[] ToBigEndianArray(long _Value)
    {
        byte[] tmp;
        tmp = BitConverter.GetBytes(_Value);
        return ToBigEndian(tmp);
    }
    
    /// <summary>
    /// Convert a Int to it's big endian byte array representation
    /// </summary>
    public static byte[] ToBigEndianArray(int _Value)
    {
        byte[] tmp;
        tmp = BitConverter.GetBytes(_Value);
        return ToBigEndian(tmp);
    }
    
    /// <summary>
    /// Convert a UInt to it's big endian byte array representation
    /// </summary>
    public static byte[] ToBigEndianArray(uint _Value)
    {
        byte[] tmp;
        tmp = BitConverter.GetBytes(_Value);
        return ToBigEndian(tmp);
    }
    
    /// <summary>
    /// Convert a Short to it's big endian byte array representation
    /// </summary>
    public static byte[] ToBigEndianArray(short _Value)
    {
        byte[] tmp;
        tmp = BitConverter.GetBytes(_Value);
        return ToBigEndian(tmp);
    }
    
    /// <summary>
    /// Convert a Byte to it's big endian byte array representation
    /// </summary>
    public static byte[] ToBigEndianArray(byte _Value)
    {
        byte[] tmp = new byte[1];
        tmp[0] = _Value;
        return tmp;
    }
    
    /// <summary>
    /// Convert a Bool to it's big endian byte array representation
    /// </summary>
    public static byte[] ToBigEndianArray(bool _Value)
    {
        byte[] tmp;
        // BitConverter.GetBytes(bool) yields a single byte, 1 or 0, so the reversal leaves it
        // unchanged.
        tmp = BitConverter.GetBytes(_Value);
        return ToBigEndian(tmp);
    }
    
    /// <summary>
    /// Convert a Character to it's big endian byte array representation
    /// </summary>
    public static byte[] ToBigEndianArray(char _Value)
    {
        byte[] tmp;
        // A char is encoded as its 2-byte UTF-16 code unit.
        tmp = BitConverter.GetBytes(_Value);
        return ToBigEndian(tmp);
    }
    
    /// <summary>
    /// Convert a Float to it's big endian byte array representation
    /// </summary>
    public static byte[] ToBigEndianArray(float _Value)
    {
        byte[] tmp;
        tmp = BitConverter.GetBytes(_Value);
        return ToBigEndian(tmp);
    }
    
    /// <summary>
    /// Convert a Double to it's big endian byte array representation
    /// </summary>
    public static byte[] ToBigEndianArray(double _Value)
    {
        byte[] tmp;
        tmp = BitConverter.GetBytes(_Value);
        return ToBigEndian(tmp);
    }

    /// <summary>
    /// Convert a string to its ASCII byte array representation. Only the entire array is reversed when the 
    /// platform is little endian (e.g. Intel)
    /// </summary>
    public static byte[] ToBigEndianArray(string _Value) 
    {
        // ASCIIEncoding replaces characters above 0x7F with '?'. The whole byte array is then
        // reversed on little-endian platforms, so on those platforms "abc" comes out as c b a, and
        // a reader must reverse it again to get the text back.
        ASCIIEncoding tmpAsc = new ASCIIEncoding();
        byte[] tmpArray = tmpAsc.GetBytes(_Value);
        return ToBigEndian(tmpArray);
    }
    
    /// <summary>
    /// Write a Long to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, long _Value)
    {
        _Stream.Write(ToBigEndianArray(_Value), 0, 8);
    }
    
    /// <summary>
    /// Write an Int to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, int _Value)
    {
        _Stream.Write(ToBigEndianArray(_Value), 0, 4);
    }
    
    /// <summary>
    /// Write a Short to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, short _Value)
    {
        _Stream.Write(ToBigEndianArray(_Value), 0, 2);
    }
    
    /// <summary>
    /// Write a Byte to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, byte _Value)
    {
        _Stream.Write(ToBigEndianArray(_Value), 0, 1);
    }
    
    /// <summary>
    /// Write part of a byte array to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, byte[] _Value, int offset, int count)
    {
        _Stream.Write(_Value, offset, count);
    }
    
    /// <summary>
    /// Write a Character to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, char _Value)
    {
        _Stream.Write(ToBigEndianArray(_Value), 0, 2);
    }
    
    /// <summary>
    /// Write a Float to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, float _Value)
    {
        _Stream.Write(ToBigEndianArray(_Value), 0, 4);
    }
    
    /// <summary>
    /// Write a Double to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, double _Value)
    {
        _Stream.Write(ToBigEndianArray(_Value), 0, 8);
    }
    
    /// <summary>
    /// Write a Boolean to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, bool _Value)
    {
        _Stream.Write(ToBigEndianArray(_Value), 0, 1);
    }
    
    /// <summary>
    /// Write a Unicode String to the specified stream, preceded by its length
    /// </summary>
    public static void WriteToStream(Stream _Stream, string _Value)
    {
        // Its possible that we have a null string coming in here, lets handle that gracefully
        if(_Value == null) { _Value = string.Empty; }
        
        // Layout is a 4-byte big-endian character count followed by 2 bytes per UTF-16 code unit,
        // with no encoding step. For example, "Hi" is written as 00 00 00 02 00 48 00 69. A null
        // string is written the same as an empty one, a count of zero.
        char[] tmp = _Value.ToCharArray();
        int len = _Value.Length;
        // Write length in characters, then string
        WriteToStream(_Stream, len);
        for(int i = 0; i < len; i++)
        {
            WriteToStream(_Stream, tmp[i]);
        }
    }

    /// <summary>
    /// Write a byte array to the specified stream
    /// </summary>
    public static void WriteToStream(Stream _Stream, byte[] _Value)
    {
        // Put in the arrays length, followed by the actual stuff
        WriteToStream(_Stream, _Value.Length);
        _Stream.Write(_Value, 0, _Value.Length);
    }
    
    /// <summary>
    /// Fills _Buffer from the stream. A stream may hand out fewer bytes per Read, so this reads
    /// until the buffer is full or the stream ends.
    /// </summary>
    private static void ReadFully(Stream _Stream, byte[] _Buffer)
    {
        int offset = 0;
        int read;
        while (offset < _Buffer.Length && (read = _Stream.Read(_Buffer, offset, _Buffer.Length - offset)) > 0)
        {
            offset += read;
        }
    }

    /// <summary>
    /// Read a Long from a stream
    /// </summary>
    public static long ReadFromStreamLong(Stream _Stream)
    {
        byte[] inArray = new byte[8];
        ReadFully(_Stream, inArray);
        return FromBigEndianArrayLong(inArray);
    }
    
    /// <summary>
    /// Read an Int from a stream
    /// </summary>
    public static int ReadFromStreamInt(Stream _Stream)
    {
        byte[] inArray = new byte[4];
        ReadFully(_Stream, inArray);
        return FromBigEndianArrayInt(inArray);
    }
    
    /// <summary>
    /// Read a Short from a stream
    /// </summary>
    public static short ReadFromStreamShort(Stream _Stream)
    {
        byte[] inArray = new byte[2];
        ReadFully(_Stream, inArray);
        return FromBigEndianArrayShort(inArray);
    }

    /// <summary>
    /// Read a byte array from the stream
    /// </summary>
    public static byte[] ReadFromStreamByteArray(Stream _Stream)
    {
        int length = ReadFromStreamInt(_Stream);
        byte[] bytes = new byte[length];
        ReadFully(_Stream, bytes);
        return bytes;
    }

    /// <summary>
    /// Read a Byte from a stream
    /// </summary>
    public static byte ReadFromStreamByte(Stream _Stream)
    {
        byte[] inArray = new byte[1];
        _Stream.Read(inArray, 0, 1);
        return FromBigEndianArrayByte(inArray);
    }
    
    /// <summary>
    /// Read a Character from a stream
    /// </summary>
    public static char ReadFromStreamChar(Stream _Stream)
    {
        byte[] inArray = new byte[2];
        ReadFully(_Stream, inArray);
        return FromBigEndianArrayChar(inArray);
    }
    
    /// <summary>
    /// Read a Float from a stream
    /// </summary>
    public static float ReadFromStreamFloat(Stream _Stream)
    {
        byte[] inArray = new byte[4];
        ReadFully(_Stream, inArray);
        return FromBigEndianArrayFloat(inArray);
    }
    
    /// <summary>
    /// Read a Double from a stream
    /// </summary>
    public static double ReadFromStreamDouble(Stream _Stream)
    {
        byte[] inArray = new byte[8];
        ReadFully(_Stream, inArray);
        return FromBigEndianArrayDouble(inArray);
    }
    
    /// <summary>
    /// Read a Boolean from a stream
    /// </summary>
    public static bool ReadFromStreamBool(Stream _Stream)
    {
        byte[] inArray = new byte[1];
        _Stream.Read(inArray, 0, 1);
        return FromBigEndianArrayBool(inArray);
    }
    
    /// <summary>
    /// Reads a string from a stream, assumes the data was preceded by the length of the string in characters
    /// </summary>
    public static string ReadFromStreamString(Stream _Stream)
    {
        // A count of zero or below returns string.Empty without reading further, so a null string
        // written by WriteToStream comes back as empty.
        int len = ReadFromStreamInt(_Stream);
        if(len > 0)
        {
            char[] tmpStr = new char[len];
            for(int i = 0; i < len; i++)
            {
                tmpStr[i] = ReadFromStreamChar(_Stream);
            }
            return new string(tmpStr);
        }

        return string.Empty;
    }
    
    /// <summary>
    /// Remove all event handlers that point to object _Object from within the _From object
    /// </summary>
    public static void RemoveAllHandlers(object _From, object _Object)
    {
        Type ObjType = _From.GetType();
        EventInfo[] events = ObjType.GetEvents(BindingFlags.Instance | 
                                            BindingFlags.Static | 
                                            BindingFlags.Public | 
                                            BindingFlags.NonPublic);
                                            
        foreach (EventInfo ei in events)
        {
            // This looks for a private instance field with the same name as the event. Field-like
            // events are backed by such a field, and its value is the delegate chain that gets
            // rewritten here.
            FieldInfo fi = ObjType.GetField(ei.Name, BindingFlags.Instance | BindingFlags.NonPublic);
            object fieldValue = fi.GetValue(_From);
            
            if (fieldValue != null)
            {
                // The field is overwritten with the reduced chain, which is null when every
                // handler pointed at _Object.
                fi.SetValue(_From, RemoveHandlers(fieldValue, _Object));
            }
        }

    }
    
    /// <summary>
    /// Synchronized on a static method locks on the CUtils type, so all callers of RemoveHandlers
    /// run one at a time.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static object RemoveHandlers(object _Handler, object _Object)
     {
		   object ReturnHandler = _Handler;
		   Type HandlerType = _Handler.GetType();
		   // RemoveAll is a static member of Delegate, so FlattenHierarchy is needed to find it
		   // through the concrete delegate type.
		   MethodInfo multiRemove = HandlerType.GetMethod("RemoveAll", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
		   Delegate[] invokers = (Delegate[])HandlerType.InvokeMember("GetInvocationList",
		   BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, ReturnHandler, null);

		   foreach (Delegate singleHandler in invokers)
		   {
			 if (singleHandler.Target == _Object)
			 {
				try
                {
					// Delegate.RemoveAll returns a new combined delegate, or null once every entry
					// is gone, so ReturnHandler is replaced on each pass and later removals start
					// from the already reduced chain. The invocation list being looped over was
					// read before any removal, so it does not change during the loop.
					ReturnHandler = multiRemove.Invoke(ReturnHandler, new object[] { ReturnHandler, singleHandler });
                }
                catch (Exception)
                {
                    CDralaviaDebug.Log("error");
                }
            }
           }
          return ReturnHandler;
    }

    /// <summary>
    /// Create a string that can be written to a log that summarizes a specific object
    /// </summary>
    public static string DumpObject<R>(R obj)
    {
        return DumpObject<R>(obj, string.Empty);
    }
    
    public static string DumpObject<V>(V obj, string prefix)
    {
        // The static type V decides which members are listed, not the runtime type of obj. Only
        // public properties and fields are included, and a null field value prints as empty text.
        Type type = typeof(V);
        string summary = prefix + "Dump of " + obj.ToString();
        
        PropertyInfo[] props1 = type.GetProperties();
        foreach(PropertyInfo pInfo in props1)
        {
            if (pInfo.GetIndexParameters().Length > 0) { continue; }
            summary += "\n" + prefix + "  " + String.Format("{0,-25} ", pInfo.Name) + pInfo.GetValue(obj, null);
        }
        
        FieldInfo[] fields1 = type.GetFields();
        foreach(FieldInfo fInfo in fields1)
        {
            summary += "\n" + prefix + "  " + String.Format("{0,-25} ", fInfo.Name) + fInfo.GetValue(obj);
        }
        
        return summary;
    }

    /// <summary>
    /// Create a string that can be written to a log that summarizes a collection (list) of objects
    /// </summary>
    public static string DumpList<W>(IList<W> list)
    {
        return DumpList<W>(list, string.Empty);
    }
    
    public static string DumpList<X>(IList<X> list, string prefix)
    {
        string summary = prefix + "Dump of List<" + typeof(X).ToString() + "> with " + list.Count + " elements";
        
        foreach(X obj in list)
        {
            summary += "\n" + prefix + DumpObject<X>(obj, prefix + "  ");
        }
        
        return summary;
    }
    
    /// <summary>
    /// Create a string that can be written to a log that summarizes a specific dictionary (hash)
    /// </summary>
    public static string DumpDictionary<K, V>(IDictionary<K, V> dict)
    {
        return DumpDictionary<K, V>(dict, string.Empty);
    }
    
    public static string DumpDictionary<K, V>(IDictionary<K, V> dict, string prefix)
    {
        KeyValuePair<K, V> kv;
        
        string summary = prefix + "Dump of Dictionary<" + typeof(K).ToString() + "," + typeof(V).ToString() + "> with " + dict.Count + " elements";
        
        foreach(KeyValuePair<K, V> kv1 in dict)
        {
            kv = kv1;
            
            // Each value is dumped with a deeper prefix so that nested lines indent beneath their
            // key.
            summary += "\n" + prefix + "  " + kv.Key.ToString() + ": " + DumpObject<V>(kv.Value, prefix + "    ");
        }
        
        return summary;
    }
    
    /// <summary>
    /// Clamp a float value between a low and high value
    /// </summary>
    public static float Clamp(float _In, float _Lower, float _Upper)
    {
        // The lower bound is tested first. If _Lower exceeds _Upper, inputs below _Lower return
        // _Lower and all others return _Upper.
        if(_In < _Lower) { return _Lower; } else if(_In > _Upper) { return _Upper; }
        return _In;
    }

    public static int Clamp(int _In, int _Lower, int _Upper)
    {
        if (_In < _Lower) { return _Lower; } else if (_In > _Upper) { return _Upper; }
        return _In;
    }

    public enum EaseType { EaseIn, EaseOut }

    /// <summary>
    /// Deltatime that accounts for timescale
    /// </summary>
    public static float DeltaTime
    {
        get { return Time.deltaTime; }
    }

    public static float DeltaTimeUnaffected
    {
        get { return unaffectedTimeDelta; }
    }

    /// <summary>
    /// This should be called once per frame so that DeltaTimeUnaffected spans one frame of real
    /// time, independent of Time.timeScale. The first call returns the whole time since startup,
    /// because the previous time starts at zero.
    /// </summary>
    public static float UpdateTimer()
    {
        float time = Time.realtimeSinceStartup;
        unaffectedTimeDelta = time - previousRealTime;
        previousRealTime = time;
        return unaffectedTimeDelta;
    }

    public static float GetEaseFactor(EaseType _easeType, float _from, float _to, float _totalDistance)
    {
        return GetEaseFactor(_easeType, _from, _to, _totalDistance, 0.05f);
    }

    public static float GetEaseFactor(EaseType _easeType, float _from, float _to, float _totalDistance, float _minValue)
    {
        // The distance is capped at _totalDistance, so the factor stays within 0..1 before easing.
        float subValue = Mathf.Abs(_from - _to);
        if (subValue > _totalDistance)
        {
            _totalDistance = subValue;
        }

        float factor = subValue / Mathf.Abs(_totalDistance);

        if (_easeType == EaseType.EaseOut)
        {
            // sin(pi/2 * (2 - f)) equals sin(pi/2 * f), so the result rises from 0 at f = 0 to 1
            // at f = 1. For f = 0.5 it gives about 0.707.
            factor = Mathf.Sin(0.5f * Mathf.PI * (2f - factor));
        }
        else if (_easeType == EaseType.EaseIn)
        {
            // sin(pi/2 * (1 - f)) equals cos(pi/2 * f), so the result falls from 1 at f = 0 to 0
            // at f = 1. For f = 0.5 it also gives about 0.707.
            factor = Mathf.Sin(0.5f * Mathf.PI * (1f - factor));
        }

        // The floor keeps the factor from reaching zero. The default floor is 0.05.
        if (factor < _minValue) { factor = _minValue; }

        return factor;
    }
}

/// <summary>
/// Extension for enum string conversion from:
/// http://stackoverflow.com/questions/4522279/how-to-convert-string-to-enum-in-c-sharp
/// </summary>
namespace EnumExtensions
{
    /// <summary>
    /// File for common classes.
    /// </summary>
    public static class CEnumExtensions
    {
        public static T ToEnum<T>(this string v)
        {
            // Matching ignores case, so "easein" parses to EaseIn. Enum.Parse also accepts numeric
            // strings and throws ArgumentException for names it does not know.
            return (T)Enum.Parse(typeof(T), v, true);
        }
    }
}
