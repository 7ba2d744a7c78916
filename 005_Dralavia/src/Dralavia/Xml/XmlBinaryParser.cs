namespace Dralavia.Xml
{
	using System.IO;	

	/// <summary>
	/// Facilitates parsing of binary XML data to our internal XmlNode-based XMLDOM structure.
	/// </summary>
	public class XmlBinaryParser
	{
		/// <summary>
		/// Parses binary XML content to an XMLDOM structure and returns its root element.
		/// <remarks>- b/c node length is saved between child elements as well, a single XDOM pass suffices.
		/// Also, XDOMS are computed via enumeration by key, this function would probably be better off using a
		/// temporary Dictionary<String, XmlNode> object for retrieval.
		/// However, file sizes (unpacked) and depth of XML structure always remain within reasonable limits.</remarks>
		/// </summary>
		/// <param name="_Content">Binary XML data</param>
		/// <returns>XmlNode of XML document's root element</returns>
		public static XmlNode ParseDocument(byte[] _Content)
		{
			//preparation
			MemoryStream ms = new MemoryStream(_Content);
			// The stream reads from the caller's array without copying it.
			ms.Seek(0, SeekOrigin.Begin);

			//get string buffer
			string[] strings = XmlBinaryParser.ReadStrings(ms);
			
			//parse document
			XmlNode dummy = new XmlNode(null, XmlNodeType.None);
			// Top-level nodes are parsed as children of an unnamed placeholder node; only the
			// first of them is returned as the root.
			XmlBinaryParser.ParseSubage(ms, dummy, strings);

			//cleanup;
			if (dummy.ChildNodes.Count == 0)
				return null;
			return dummy.ChildNodes[0];
		}

		/// <summary>
		/// Reads the string buffer containing the names of all tags and attributes.
		/// </summary>
		/// <param name="_MemoryStream">Buffer containing string tag data</param>
		/// <returns>Array of tag names</returns>
		static string[] ReadStrings(MemoryStream _MemoryStream)
		{
			// Layout: a short string count, then the strings, which every name, attribute value
			// and text refers to by index.
			int numStrings = CUtils.ReadFromStreamShort(_MemoryStream);
			string[] buf = new string[numStrings];
			for (int i = 0; i < numStrings; i++)
			{
				buf[i] = CUtils.ReadFromStreamString(_MemoryStream);
			}	
			return buf;
		}

		/// <summary>
		/// Parses a subage of XMLNodes, then calls this function recursively on each new child node...
		/// </summary>
		/// <param name="_MemoryStream">Content buffer</param>
		/// <param name="_CurNode">Current child node</param>
		/// <param name="_Strings">Tag and Attribute identifier names</param>
        static void ParseSubage(MemoryStream _MemoryStream, XmlNode _CurNode, string[] _Strings)
		{
			// Per element: short name index, one-byte attribute count, name and value index pairs,
			// a child flag, then either a child list or a short text index.
			int num_children = CUtils.ReadFromStreamShort(_MemoryStream);

			for (int i = 0; i < num_children; i++)
			{
				XmlNode newChildNode = new XmlElement(_CurNode);
				_CurNode.AddChild(newChildNode);

				int name_id = CUtils.ReadFromStreamShort(_MemoryStream); //name
				newChildNode.Name = _Strings[name_id];

                XmlAttributeCollection att = new XmlAttributeCollection();
                // The attribute count is one byte, so an element can hold at most 255 attributes.
                for (int j = CUtils.ReadFromStreamChar(_MemoryStream), k = 0; k < j; k++)       //attribute count
				{
					XmlAttribute newAttr = new XmlAttribute(newChildNode);
					int attrName = CUtils.ReadFromStreamShort(_MemoryStream);
                    
                    int attrValue = CUtils.ReadFromStreamShort(_MemoryStream);
                    
                    newAttr.Name = _Strings[attrName];
                    newAttr.Text = _Strings[attrValue];
                    
                    att.Add(newAttr);
				}
                
                newChildNode.Attributes = att;
				
				int hasChildren = CUtils.ReadFromStreamChar(_MemoryStream); //children you have
				
				// Any flag value other than 1 is read as a text element.
				if (hasChildren == 1)
				{
					XmlBinaryParser.ParseSubage(_MemoryStream, newChildNode, _Strings);					
					// An element with children never keeps text of its own.
					newChildNode.Text = string.Empty;
				}
				else
				{
					int text = CUtils.ReadFromStreamShort(_MemoryStream);
					newChildNode.Text = _Strings[text];
				}
			}	
		}
	}
}
