/*
 * Holds one root XmlElement, parsed from text XML through XmlParser or from binary XML through
 * XmlBinaryParser, which may be LZF-compressed. Load fetches a TextAsset by path through the
 * CDralaviaFileLoader singleton and picks the parser. Save writes the root back as UTF-8 text with
 * an XML declaration. Elements and attributes made by CreateElement and CreateAttribute have no
 * parent and are not attached to the document.
 */
using System.IO;
using System;
using System.Text;
using UnityEngine;

namespace Dralavia.Xml
{
    public class XmlDocument
    {
        public XmlDocument()
        {
        }

        public XmlDocument(XmlElement rootElement)
        {
            mRootElem = rootElement;
        }

        public XmlDocument(string _Path)
        {
            Load(_Path);
        }
        [NotRenamed]
        string mXmlText = string.Empty;

        public void LoadBinary(byte[] data, bool compressed)
        {
            if (compressed)
            {
                // Compressed data starts with the decompressed size as a 32-bit integer, and the
                // LZF data follows from offset 4. A size mismatch is only logged, and parsing goes
                // on with the output buffer.
                int real_size = BitConverter.ToInt32(data, 0);
                byte[] unlzf = new byte[real_size];
                Lzf.LZF decompress = new Lzf.LZF();

                int len = decompress.Decompress(data, data.Length, 4u, unlzf, unlzf.Length);
                if (len != real_size)
                {
                    CDralaviaDebug.LogError("LZF-Buffer size mismatch! ");
                }

                data = unlzf;
            }
            LoadXmlBinary(data);
        }
        public void Load(string _Path, bool binary, bool compressed)
        {
            UnityEngine.TextAsset txt = null;
            txt = CSingleton<CDralaviaFileLoader>.GetInstance().LoadFile<UnityEngine.TextAsset>(CDralaviaFileLoader.LoadMode.Resources, _Path, typeof(UnityEngine.TextAsset));
            if (txt == null) throw new Exception("XmlDocument could not be loaded: " + _Path);
            if (binary)
            {
                LoadBinary(txt.bytes, compressed);
            }
            else
            {
                // mXmlText holds the trimmed text only while parsing and is emptied afterwards.
                mXmlText = CDralaviaFileLoader.TrimXMLText(txt.text);
                LoadXml(mXmlText);
                mXmlText = string.Empty;
            }

        }

        public void Load(string _Path)
        {
            Load(_Path, false, false);
        }


        public void LoadXmlBinary(byte[] _XmlString)
        {
            // The cast yields null when the parsed root is missing or not an XmlElement, which
            // leaves DocumentElement null.
            mRootElem = XmlBinaryParser.ParseDocument(_XmlString) as XmlElement;
        }

        public void LoadXml(string _XmlString)
        {
            mRootElem = XmlParser.ParseDocument(ref _XmlString) as XmlElement;
        }

        /// <summary>
        /// With no root loaded, an empty list is returned rather than null.
        /// </summary>
        public XmlNodeList GetElementsByTagName(string _Name)
        {
            if(mRootElem!=null)
                return mRootElem.GetElementsByTagName(_Name);     
            return new XmlNodeList();
        }
        public XmlElement DocumentElement
        {
            get
            {
           
                return mRootElem;
            }
        }
        public void Save(string _Path)
        {
            CDralaviaDebug.Log("XmlDocument Save: " + _Path);
            System.IO.File.WriteAllText(_Path,(string) ("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n"+mRootElem.ToXmlString()as string) , Encoding.UTF8);
        }
        public XmlElement CreateElement(string _ElemName)
        {
            XmlElement newNode = new XmlElement(null);
            newNode.Name = _ElemName;
            newNode.Text = string.Empty;
            return (newNode);

        }
        public XmlAttribute CreateAttribute(string _AttrName)
        {
            XmlAttribute newNode = new XmlAttribute(null);
            newNode.Name = _AttrName;
            newNode.Text = string.Empty;
            return (newNode);
        }

        private XmlElement mRootElem;
    }
}
