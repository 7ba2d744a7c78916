/*
 * Turns an XML localization table into one binary .dat file per language, in the record layout
 * CDralaviaLocaBinaryIO reads. Convert loads the XML and opens a writer for each requested
 * language. For each text element it finds the numeric id and the child element named after each
 * language, writes one record into each language's file, and at the end closes all the writers. A
 * text without an id or without any requested language stops the conversion with
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Dralavia.Xml;

public class CDralaviaLocaConverter
{
    private string               _XmlFile;
    private string               _OutputPath;
    /// <summary>
    /// Each entry is both an output file name and the element name searched for inside every text
    /// element.
    /// </summary>
    private List<string>         _Languages;

    //##################################################################

    public CDralaviaLocaConverter(string XmlFile, string OutputPath, List<string> Languages)
    {
        _XmlFile    = XmlFile;
        _OutputPath = OutputPath;
        _Languages  = Languages;
    }

    //##################################################################

    public void Convert()
    {
        // Setup XML Reader

        XmlDocument xml              = new XmlDocument();
        xml.Load(_XmlFile);


        Dictionary<string, BinaryWriter> writer       = new Dictionary<string, BinaryWriter>();

        foreach (string language in _Languages)
        {
            // No separator is inserted here, so OutputPath must end with one: 'out/' and 'ger'
            // give 'out/ger.dat'. CreateNew throws IOException if the file already exists, so
            // earlier outputs must be removed first.
            FileStream output         = new FileStream(_OutputPath + language + ".dat", FileMode.CreateNew);
            writer.Add(language, new BinaryWriter(output));
        }

        XmlNodeList textNodes        = xml.DocumentElement.GetElementsByTagName("text");

        foreach (XmlNode textNode in textNodes)
        {
            int    id                     = 0;

            //1. find <id_text> : if not, throw exceptioni
            bool   foundId                = false;
            // Only the first id_text element counts, and its text must parse as an Int32.
            foreach (XmlNode node in textNode.ChildNodes)
                if (node.NodeType == XmlNodeType.Element)
                    if (node.Name == "id_text")
                    {
                        id      = System.Convert.ToInt32(node.InnerText);
                        foundId = true;
                        break;
                    }
            if (!foundId)
                throw new System.InvalidOperationException("Invalid format. Expected ID tag");
            CDralaviaDebug.Log("Converting text with id " + id + " to binary format");

            //2. Set <text> go through language changing the binary writers for each of them
            foreach (KeyValuePair<string, BinaryWriter> writerEntry in writer)
            {
                string         currentLanguage       = writerEntry.Key;
                BinaryWriter   writerCurrentLanguage = writerEntry.Value;
                string         text                  = string.Empty;
                bool           foundLanguage         = false;
                // Unlike the id search, this loop does not stop at a match, so if a language
                // element appears twice, the last one is written.
                foreach (XmlNode node in textNode.ChildNodes)
                    if (node.NodeType == XmlNodeType.Element)
                        if (node.Name == currentLanguage)
                        {
                            text         = node.InnerText;
                            foundLanguage = true;
                        }
                if (!foundLanguage)
                    throw new InvalidOperationException("Translation for language " + currentLanguage + " for ID " + id + " not found.");

                // This record layout must match what CDralaviaLocaBinaryIO reads: Int32 id,
                // length-prefixed string, then a zero byte.
                writerCurrentLanguage.Write(id);
                writerCurrentLanguage.Write(text);
                writerCurrentLanguage.Write((byte)0);
            }
        }

        // Closing each writer flushes it and closes its file.
        foreach (BinaryWriter writerCurrentLanguage in writer.Values)
            writerCurrentLanguage.Close();
    }
}
