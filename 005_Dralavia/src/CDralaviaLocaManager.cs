/*
 * A front for localization that forwards lookups, creation and edits to a backend chosen by IO:
 * the binary reader or the XML manager, each taken as its singleton. IO has to be set before
 * Language, DefaultLanguage or any lookup, since until then no backend is held. Setting Language
 * stores the name and has the backend load it; setting IO switches the backend and pushes the
 * current language into it. SetDefaultSystemLanguage picks the language from the Unity system
 * language.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CDralaviaLocaManager : CSingleton<CDralaviaLocaManager>
{
    public enum IOType { BINARY, XML }

    private string                             _Language;
    private string                             _DefaultLanguage;
    private IOType                             _IO;
    private IDralaviaLocaIOManager                  _IOManager;

    public string Language
    {
        get
        {
            return _Language;
        }
        set
        {
            // The name is stored before the backend loads it, so if loading throws, Language still
            // returns the new value.
            _Language = value;
            _IOManager.Language  = value;
        }
    }

    //##################################################################################################################

    public string DefaultLanguage
    {
        get
        {
            return _DefaultLanguage;
        }
        set
        {
            // With the binary backend the forwarded assignment throws NotSupportedException after
            // the field has already been updated.
            _DefaultLanguage               = value;
            _IOManager.DefaultLanguage     = value;
        }
    }

    //##################################################################################################################

    public IOType IO
    {
        get
        {
            return _IO;
        }
        // Switching backend reloads the current language into it. With the binary backend and no
        // language set, the load throws EDralaviaLanguageNotFound.
        set
        {
            _IO = value;
            _DecideIO();
        }
    }

    //##################################################################################################################

    public IDralaviaLocaIOManager IOManager
    {
        get
        {
            return _IOManager;
        }
    }
    
    //##################################################################################################################

    private void _DecideIO()
    {
        // Both branches do the same two steps and differ only in the singleton fetched; default is
        // reached only by a value cast from an integer outside the enum.
        switch (_IO)
        {
            case IOType.BINARY:
                _IOManager = CSingleton<CDralaviaLocaBinaryIO>.GetInstance();
                _IOManager.Language = _Language;
                break;
            case IOType.XML:
                _IOManager = CSingleton<CDralaviaLocaXmlIO>.GetInstance();
                _IOManager.Language = _Language;
                break;
            default:
                throw new NotSupportedException();
        }
    }

    //##################################################################################################################

    public string Get(int id)
    {
        return _IOManager.Get(id);
    }
    
    //##################################################################################################################

    public string Get(int id, params object[] args)
    {
        // args goes on as a single array, and the backend formats the stored text with it.
        return _IOManager.Get(id, args);
    }
    
    //##################################################################################################################

    public string Get(int id, object arg)
    {
        // Wrapping the argument by hand sends it to the params overload as exactly one format
        // item, even when the object is itself an array.
        return Get(id, new object[] { arg });
    }
    
    //##################################################################################################################

    public Dictionary<string, string> GetAll(int id)
    {
        // With the binary backend this call, Dump, every Create and both Edit overloads throw
        // NotSupportedException.
        return _IOManager.GetAll(id);
    }

    //##################################################################################################################

    public Dictionary<int, Dictionary<string, string>> Dump()
    {
        return _IOManager.Dump();
    }

    //##################################################################################################################
    
    public int CreateEmpty(string comment)
    {
        // Uses the comment-only Create overload of the backend and returns the id that it gives
        // back.
        return _IOManager.Create(comment);
    }
    
    //##################################################################################################################

    public int Create(string localizedText, string comment)
    {
        return _IOManager.Create(localizedText, comment);        
    }

    //##################################################################################################################

    public int Create(string localizedText, string comment, int lower, int upper)
    {
        // lower and upper go to the backend as its lowerIdLimit and upperIdLimit.
        return _IOManager.Create(localizedText, comment, lower, upper);
    }

    //##################################################################################################################

    public void Edit(int id, string newText)
    {
        _IOManager.Edit(id, newText);
    }

    public void Edit(int id, string language, string newText)
    {
        _IOManager.Edit(id, language, newText);
    }

    //##################################################################################################################

    public static SystemLanguage GetSystemLanguage()
    {
        // Reads the language Unity reports for the device.
        return Application.systemLanguage;
    }
    
    //##################################################################################################################

    public static void SetDefaultSystemLanguage()
    {
        // Maps the listed Unity languages to three-letter codes, which the binary backend uses as
        // file names ('ger' loads <Path>/ger.dat); any other value falls back to 'eng'. The
        // assignment goes through Language, so IO must already be set on the singleton, and with
        // the binary backend the matching file must exist.
        switch (GetSystemLanguage())
        {
            case SystemLanguage.French:
                CDralaviaLocaManager.GetInstance().Language = "fre";
                break;
                
            case SystemLanguage.German:
                CDralaviaLocaManager.GetInstance().Language = "ger";
                break;
                                
            case SystemLanguage.Italian:
                CDralaviaLocaManager.GetInstance().Language = "ita";
                break;
                
            case SystemLanguage.Spanish:
                CDralaviaLocaManager.GetInstance().Language = "spa";
                break;
                
            case SystemLanguage.Russian:
                CDralaviaLocaManager.GetInstance().Language = "rus";
                break;
                
            case SystemLanguage.Portuguese:
                CDralaviaLocaManager.GetInstance().Language = "por";
                break;
                
            case SystemLanguage.Chinese:
                CDralaviaLocaManager.GetInstance().Language = "chi";
                break;
                
            default:
                CDralaviaLocaManager.GetInstance().Language = "eng";
                break;
        }
    }
    
    //##################################################################################################################
}
