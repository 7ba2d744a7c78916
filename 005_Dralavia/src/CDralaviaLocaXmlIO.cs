using UnityEngine;
using System.Collections.Generic;
using System;
using Dralavia.Xml;

/// <summary>
/// Singleton that reads localized texts from the main XML plus any additional XMLs and writes edits
/// and new texts back to the main file only.
/// </summary>
public class CDralaviaLocaXmlIO : CSingleton<CDralaviaLocaXmlIO>,IDralaviaLocaIOManager {

	private static string xmlPath = "Assets/Resources/Data/texts.xml";
	/// <summary>
	/// Relative path to the XML. Defaults to "Assets/Resources/Data/texts.xml"
	/// <seealso cref="AddAdditionalXmlPath"/>
	/// </summary>
	public static string XmlPath {
		get { return xmlPath;}
		set { xmlPath = value;}
	}

	/// <summary>
	/// Static, so paths must be added before the singleton is first created; later additions are
	/// never loaded.
	/// </summary>
	private static List<string> additionalXmlPaths = new List<string>();
	/// <summary>
	/// Appends another xml file to get loaded. May contain texts matching predefined texts of the main xml (XmlPath)
	/// </summary>
	public static void AddAdditionalXmlPath(string aPath)
	{
		additionalXmlPaths.Add(aPath);
	}

	/// <summary>
	/// -1 means no fallback language; Get only falls back when this holds a valid index.
	/// </summary>
	private int defaultLanguage = -1;
	
	private int currentLanguage;
	
	private List<string> languages;
	public List<string> Languages {
		get {return languages;}
	}
	
	/// <summary>
	/// Setting a name not in the list stores -1, and the getter then throws on the next read.
	/// </summary>
	public string Language {
		get { return languages[this.currentLanguage]; }
		set { this.currentLanguage = languages.IndexOf(value); }
	}

	public string DefaultLanguage {
		get { return languages[this.defaultLanguage]; }
		set { this.defaultLanguage = languages.IndexOf(value); }
	}
	
	/// <summary>
	/// The main document that gets loaded on creation of the CDralaviaLocaXmlIO class
	/// The Texts are cached in <see cref="localizedTexts"/> on Get(id)
	/// or sequential loaded and directly cached through GetAll(id)
	/// or completely cached through DumpLocalizedTexts()
	/// </summary>
	private XmlDocument document;
	private List<XmlDocument> additionalDocuments = new List<XmlDocument>();
	
	/// <summary>
	/// A cache of each XmlNode containing a localized text ("text" node).
	/// </summary>
	private Dictionary<int, string[]> localizedTexts;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="CDralaviaLocaXmlIO"/> class.
	/// Loads the main xml (falling back to loading it directly from the path) and all additional xml files.
	/// </summary>
	public CDralaviaLocaXmlIO() {
		try{

			// Falls back to loading straight from disk when the file loader throws, so a missing
			// file surfaces as the exception of XmlDocument.Load.
			this.document = CSingleton< CDralaviaFileLoader >.GetInstance().LoadXmlFile(XmlPath);
		}
		catch(Exception e)
		{
			document = new XmlDocument();
			document.Load(XmlPath);
		}
		// Determine the languages that are supported.
		languages = new List<string>();
		// The root element's "languages" attribute is split on ';' and the order of the names
		// fixes the index of every text array, for example "en;de" gives en=0, de=1.
		foreach (XmlAttribute attribute in document.DocumentElement.Attributes){
			if (attribute.Name == "languages"){
				foreach (string language in attribute.InnerText.Split(';')){
					languages.Add(language);
				}
			}
		}
		

		// Additional files are only parsed here; their texts reach the cache when
		// DumpLocalizedTexts runs.
		foreach (string additionalPath in additionalXmlPaths)
		{
			XmlDocument xmlDocument;
			try{
				
				xmlDocument = CSingleton< CDralaviaFileLoader >.GetInstance().LoadXmlFile(additionalPath);
			}
			catch(Exception e)
			{
				xmlDocument = new XmlDocument();
				xmlDocument.Load(additionalPath);
			}
			
			this.additionalDocuments.Add(xmlDocument);
		}
		
	}
	
	/// <summary>
	/// Collects all "text" XmlNodes and adds the LocaId and LocaText to the localizedTexts dictonary
	/// </summary>
	private void DumpLocalizedTexts() {
		// Rebuilds the whole cache; any earlier edits to the dictionary are discarded.
		this.localizedTexts = new Dictionary<int, string[]>(1000); // We have more the 1000 texts. Don't we?

		// Iterate through the localization entries.
		foreach (XmlNode node in document.GetElementsByTagName("text")) {
			int localizationId = Int32.MinValue;
			// Languages absent from a node stay null in the array, which Get treats like an empty
			// text.
			string[] localizedText = new string[languages.Count];
			
			int entries = 0;
			
			//Find the index, language id, etc. Language agnostic.
			foreach (XmlNode child in node.ChildNodes) {
				if (child.Name == "id_text"){
					// Throws FormatException for a non-numeric id, stopping the whole load.
					localizationId = Convert.ToInt32(child.InnerText);
				}
				else{
					int langId = languages.IndexOf(child.Name);
					if (langId != -1){
						string localaizedText = ParseLocalizedText(child.InnerText);
						localizedText[langId] = localaizedText;
						entries++;
					}
				}
			}
			
			// Int32.MinValue marks "no id_text child seen", so a real id of that value would also
			// be rejected.
			if(localizationId == Int32.MinValue)
				ThrowLocalaizationIdMissingException("Syntax error while parsing the xml file.", localizationId, localizedText);
			
			try{
				this.localizedTexts.Add(localizationId, localizedText);
			}
			catch(ArgumentException e)
			{
				ThrowLocalaizationIdMissingException("That Loca Id already exists.", localizationId, localizedText);
			}
		}
		
		// Main texts are added first, so an additional file reusing an id of the main file throws
		// instead of overriding it.
		DumpAdditionalLocalizedTexts();
	}
	
	/// <summary>
	/// Iterates over all additional xml files and collects and adds "text" XmlNodes to the current localizedTexts Dictionary
	/// </summary>
	private void DumpAdditionalLocalizedTexts() 
	{
		foreach (XmlDocument additionalDoc in additionalDocuments)
		{
			// Iterate through the localization entries.
			foreach (XmlNode node in additionalDoc.GetElementsByTagName("text")) {
				int localizationId = Int32.MinValue;
				string[] localizedText = new string[languages.Count];
				
				int entries = 0;
				
				//Find the index, language id, etc. Language agnostic.
				foreach (XmlNode child in node.ChildNodes) {
					if (child.Name == "id_text"){
						localizationId = Convert.ToInt32(child.InnerText);
					}
					else{
						int langId = languages.IndexOf(child.Name);
						if (langId != -1){
							string localaizedText = ParseLocalizedText(child.InnerText);
							localizedText[langId] = localaizedText;
							entries++;
						}
					}
				}
				
				if(localizationId == Int32.MinValue)
					ThrowLocalaizationIdMissingException("Syntax error while parsing the xml file.", localizationId, localizedText);
				
				try{
					// Same parsing rules as the main document; duplicates across additional files
					// also throw.
					this.localizedTexts.Add(localizationId, localizedText);
				}
				catch(ArgumentException e)
				{
					ThrowLocalaizationIdMissingException("That Loca Id already exists.", localizationId, localizedText);
				}
			}
		}
	}
	
	/// <summary>
	/// Logs each language slot of the offending entry before throwing, so the bad node can be
	/// located.
	/// </summary>
	private void ThrowLocalaizationIdMissingException(string description, int locaId, string[] locaText)
	{
		CDralaviaDebug.LogError("LocaId: " + locaId + " LangCount: " + locaText.Length);
		for(int i = 0; i < locaText.Length; i++)
		{
			CDralaviaDebug.LogError("Key: " + languages[i] + " Value: " + locaText[i]);
		}
		throw new System.InvalidOperationException (description + " id: " + locaId);
	}
	
	private string ParseLocalizedText(string value) {
		// Order matters: "#R", "#S" and "#B" are replaced before or independent of "&amp;", so an
		// escaped "&" never forms a new marker.
		value = value.Replace("#R", "\n"); // Return
		value = value.Replace("#S", ";"); // Disallowed Character 
		value = value.Replace("&amp;", "&");
		value = value.Replace("#B", "\u0017"); // Break
		return value;
	}
	
	/// <summary>
	/// Allows a new XmlDocument to be loaded, preferrably in the correct format and a new set of "text" XmlNodes to be loaded
	/// </summary>
	/// <param name="doc">
	/// A <see cref="XmlDocument"/>
	/// </param>
	public void ReloadLocaData(XmlDocument doc)
	{
		// Replaces only the main document; additional documents stay loaded and are merged again
		// by DumpLocalizedTexts.
		document = doc;
		languages = new List<string>();
		// Determine the languages that are supported.
		foreach (XmlAttribute attribute in document.DocumentElement.Attributes){
			if (attribute.Name == "languages"){
				foreach (string language in attribute.InnerText.Split(';')){
					languages.Add(language);
					CDralaviaDebug.Log(language);
				}
			}
		}
		DumpLocalizedTexts();
	}
	
	
	/// <summary>
	/// Lazily builds the cache on first use. Missing ids return "###(id)"; a known id with no text
	/// in current or default language returns "###lang(id)".
	/// </summary>
	public string Get(int id) {
		if (localizedTexts == null)
			DumpLocalizedTexts();
		
		string[] localization;
		if(localizedTexts.TryGetValue(id, out localization))
		{
			if(currentLanguage < localization.Length && !string.IsNullOrEmpty(localization[currentLanguage]))
			{
				return localization[currentLanguage];
			}
			else if(defaultLanguage != -1 && defaultLanguage < localization.Length && !string.IsNullOrEmpty(localization[defaultLanguage]))
			{
				//Fallback to default language
				return localization[defaultLanguage];
			}
			else
			{
				return "###" + this.Language + "(" + id + ")";
			}
		}
		return "###(" + id + ")";
	}

	/// <summary>
	/// A text that is not a valid format string for args is returned with "(FORMAT ERROR)" appended
	/// instead of throwing.
	/// </summary>
	public string Get(int id, object[] args)

	{
		var result = Get(id);
		string finishedResult = null;
		try{
			finishedResult = string.Format(result, args);
		}catch(Exception e)
		{
			finishedResult = result + "(FORMAT ERROR)";
		}
		return finishedResult;
	}
	
	public Dictionary<string, string> GetAll(int id) {
		if (localizedTexts == null)
			DumpLocalizedTexts();
		
		
		Dictionary<string, string> langToLocalizedText = new Dictionary<string, string>();
		// Throws KeyNotFoundException for an unknown id, unlike Get.
		string[] localizedText = localizedTexts[id];
		for (int i = 0; i < localizedText.Length; i++){
			langToLocalizedText.Add(languages[i], localizedText[i]);
		}
		return langToLocalizedText;
	}
	
	/// <summary>
	/// Iterates through the texts saved in <see cref="localizedTexts"/> and returns a Dictionary for whose ids/key are linked to Dictionarys of a language string (key) / localizedTexts (value) pair.
	/// Careful this one might be slow. It uses GetAll(id).
	/// </summary>
	/// <returns>
	/// A <see cref="System.Collections.Generic.Dictionary<System.Int32, Dictionary<System.String,System.String>>"/>
	/// </returns>
	public Dictionary<int, Dictionary<string, string>> Dump(){
		if (localizedTexts == null)
			DumpLocalizedTexts();
		
		Dictionary<int, Dictionary<string, string>> all = new Dictionary<int, Dictionary<string, string>>();
		// Keys are read while only a separate dictionary is filled, so the enumeration stays
		// valid.
		foreach (int id in localizedTexts.Keys){
			all.Add(id, GetAll(id));
		}
		return all;
	}
	
	/// <summary>
	/// Creates a new node by simply calling Create(string, string) using the empty string for localizedText
	/// </summary>
	/// <param name="comment">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	public int Create(string comment){
		return Create(string.Empty, comment);
	}
	
	/// <summary>
	/// Creates a new node by looking for a good locaId and adding the text
	/// </summary>
	/// <param name="localizedText">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="comment">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	public int Create(string localizedText, string comment)
	{
		return Create(localizedText, comment, GetFreeId());
	}
	
	/// <summary>
	/// Generates a free locaId by simply counting up, searching for the max value of ids.
	/// </summary>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	private int GetFreeId()
	{
		// Check Ids.
		if (localizedTexts == null)
			DumpLocalizedTexts();
		
		// Find the max available value.
		int maxId = 0;
		// Ids are derived as max+1 with a floor of 1; ids from additional files count too, e.g.
		// keys {3, 10} give 11.
		foreach (int id in localizedTexts.Keys)
		{
			if (maxId < id)
				maxId = id;
		}
		return maxId + 1;
	}
	
	private int GetFreeId(int lowerLimit, int upperLimit)
	{
		// Check Ids.
		if(localizedTexts == null)
			DumpLocalizedTexts();
		
		List<int> onlyIdsInRange = new List<int>();
		foreach (int id in localizedTexts.Keys)
		{
			if(id >= lowerLimit && id <= upperLimit)
				onlyIdsInRange.Add(id);
		}
		
		// Returns the first gap at or above lowerLimit; if the range is full the result exceeds
		// upperLimit, as the loop has no upper stop.
		for(int i = lowerLimit; true; i++)
		{
			if(!onlyIdsInRange.Contains(i))
			{
				return i;
			}
		}
	}
	
	/// <summary>
	/// Edits the text inside an <see cref="XmlNode"/> found by brute forcing the whole document (using its children's "id_text" nodes (loca ids)) the correct text node is searched for and refreshed in <see cref="localizedTexts"/> and within the (original) <see cref="document"/>.
	/// </summary>
	/// <param name="id">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <param name="newText">
	/// A <see cref="System.String"/>
	/// </param>
	public void Edit(int id, string newText)
	{
		// Edits the current language's text.
		Edit(id, languages[this.currentLanguage],newText);
	}
	
	public void Edit(int id, string language, string newText)
	{
		if(localizedTexts == null)
			DumpLocalizedTexts();
		// Only the main document is searched, so ids from additional files are never edited and an
		// unknown id returns silently.
		foreach (XmlNode child in document.DocumentElement.GetElementsByTagName("id_text")){							
			if(Convert.ToInt32(child.InnerText) == id){
				foreach(XmlNode sibling in child.ParentNode.ChildNodes){
					if(sibling.Name == language){
						sibling.InnerText = newText;
						// The dictionary keeps the raw newText while the file is written unparsed
						// too; markers like "#R" are not converted until the next reload.
						localizedTexts[id][languages.IndexOf(language)] = newText;
						// Every single edit rewrites the whole file at xmlPath.
						document.Save(xmlPath);
						return;
					}
				}	
				throw new InvalidOperationException("Syntax error. Language tag not found for lng: " + language);
			}
		}	
	}
	
	/// <summary>
	/// Creates an new text node within the xml file, with a locaId that is not already inside
	/// </summary>
	/// <param name="localizedText">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="comment">
	/// A <see cref="System.String"/>
	/// </param>
	/// <param name="lowerIdLimit">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <param name="upperIdLimit">
	/// A <see cref="System.Int32"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Int32"/>
	/// </returns>
	public int Create(string localizedText, string comment, int lowerIdLimit, int upperIdLimit)
	{
		return Create(localizedText, comment, GetFreeId(lowerIdLimit, upperIdLimit));
	}
	
	
	/// <summary>
	/// Passing an id that already exists throws before anything is written to the file.
	/// </summary>
	public int Create(string localizedText, string comment, int id)
	{
		if(localizedTexts == null)
			DumpLocalizedTexts();
		if(localizedTexts.ContainsKey(id))
			throw new ArgumentException("That Loca Id already exists. id: " + id);
		//create xml document
		
		int i;
		
		XmlNode node = document.CreateElement("text");
		XmlNode langNode;	
		string[] textCollection;
		
		XmlNode comNode = document.CreateElement("comment");
		XmlNode idNode = document.CreateElement("id_text");
		

		idNode.InnerText = id.ToString();
		comNode.InnerText = comment;
		
		node.AppendChild(idNode);
		node.AppendChild(comNode);
		
		foreach(string lang in this.languages){
			langNode = document.CreateElement(lang);
			// Only the current language gets the text; all other languages are written as empty
			// elements so Edit can later find their tags.
			if(this.languages[this.currentLanguage] == lang){
				langNode.InnerText = localizedText;	
			}
			else{
				langNode.InnerText = string.Empty;	
			}
			node.AppendChild(langNode);	
		}
		
		//add node to document
		document.DocumentElement.AppendChild(node);
		//save document
		document.Save(xmlPath);
		
		//add node to localized texts
		textCollection = new string[this.languages.Count];
		
		for(i = 0; i < this.languages.Count; i++){
			if(this.currentLanguage == i){
				textCollection[i] = localizedText;	
			}
			else{
				textCollection[i] = string.Empty;	
			}
		}
		
		this.localizedTexts.Add(id, textCollection);
		
		return id;
		
	}
	
}
