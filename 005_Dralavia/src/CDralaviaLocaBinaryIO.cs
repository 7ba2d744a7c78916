/*
 * Loads the localized strings of one language from a binary file into an id-to-text dictionary and
 * answers lookups from it. CDralaviaLocaManager installs it for IOType.BINARY. Setting Path and
 * then Language triggers the load and replaces the texts held before. Every interface member that
 * creates, edits, dumps or uses a default language throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class CDralaviaLocaBinaryIO : CSingleton<CDralaviaLocaBinaryIO>, IDralaviaLocaIOManager
{
    /// <summary>
    /// Static, so every instance reads from the same folder; it has to be set before Language.
    /// </summary>
    private static string              _Path;

    private string                     _Language;
    /// <summary>
    /// Filled only by the Language setter, keyed by the ids read from the file.
    /// </summary>
    private Dictionary<int, string>    _Texts;



    public CDralaviaLocaBinaryIO()
    {
        _Texts = new Dictionary<int, string>();
    }

    public static string Path
    {
        get
        {
            return _Path;
        }
        set
        {
            _Path = value;
        }
    }

    //##################################################################################################################

    public string Language
    {
        get
        {
            return _Language;
        }
        set
        {
            _Language = value;
            // The old texts are dropped before the file is opened, so a failed load leaves no
            // texts while Language already reports the new name.
            _Texts.Clear();
            FileStream   file=null;
            try
            {
                // The file is <Path>/<language>.dat. A missing file or a bad path becomes
                // EDralaviaLanguageNotFound with the cause attached.
                file = new FileStream(Path + "/" + _Language + ".dat", FileMode.Open, FileAccess.Read);
            }
            catch(Exception e)
            {
                throw new EDralaviaLanguageNotFound("Language " + _Language + " could not be loaded", e);
            }
            // Disposing the reader also closes the FileStream opened above.
            using (BinaryReader reader = new BinaryReader(file))
            // Each record is an Int32 id, a length-prefixed string and one separator byte, as
            // CDralaviaLocaConverter writes. A cut-off record throws EndOfStreamException.
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                int    id   = reader.ReadInt32();
                string text = reader.ReadString();
                
                // We assume that 0 is the default delimiter of the Assets Tool which exports these files
                reader.ReadByte();  
                
                // Add throws ArgumentException if the file repeats an id.
                _Texts.Add(id, text);
            }
        }
    }

    //##################################################################################################################

    public string DefaultLanguage
    {
        get
        {
            // CDralaviaLocaManager.DefaultLanguage forwards here, so setting it with this backend
            // throws.
            throw new NotSupportedException("Default language not supported by LocaBinaryIO.");
        }
        set
        {
            throw new NotSupportedException("Default language not supported by LocaBinaryIO.");
        }
    }

    //##################################################################################################################

    public string Get(int id)
    {
        // An id that is not loaded throws KeyNotFoundException; there is no fallback text.
        return _Texts[id];
    }

    public string Get(int id, object[] args)
    {
        // The stored text is used as a format string: 'Score {0}' with args { 12 } gives 'Score
        // 12'.
        return string.Format(_Texts[id], args);
    }
    
    //##################################################################################################################

    public Dictionary<string, string> GetAll(int id)
    {
        throw new NotSupportedException();
    }

    public Dictionary<int, Dictionary<string, string>> Dump()
    {
        throw new NotSupportedException();
    }

    //##################################################################################################################

    public int Create(string comment)
    {
        throw new NotSupportedException();
    }

    public int Create(string localizedText, string comment)
    {
        throw new NotSupportedException();
    }

    public int Create(string localizedText, string comment, int lowerIdLimit, int upperIdLimit)
    {
        throw new NotSupportedException();
    }

    public int Create(string localizedText, string comment, int id)
    {
        throw new NotSupportedException();
    }

    public void Edit(int id, string newText)
    {
        throw new NotSupportedException();
    }

    public void Edit(int id, string language, string newText)
    {
        throw new NotSupportedException();
    }
}
