/*
 * Builds an element tree from XML text in a single forward scan, with a cursor that tracks the
 * element now open. Each '<' is dispatched by its prefix: skipped constructs, CDATA, end tags and
 * start tags; a start tag opens an element and its matching end tag closes it and moves the cursor
 * back to the parent. Character data and CDATA go into one shared buffer, which each start tag
 * clears and each end tag stores into the closing element. The helper methods each take a position
 * and return the position after what they read, and every error is built with a line and column
 * computed from the failing position.
 */
using System;
using System.Text;

namespace Dralavia.Xml
{
    /// <summary>
    /// Parses XML text to our internal XmlNode-based XMLDOM structure; XmlBinaryParser is the
    /// binary twin. The declaration, processing instructions, comments and DOCTYPE are skipped,
    /// CDATA is kept as text, the five predefined entities and numeric character references are
    /// decoded. Malformed text throws System.Xml.XmlException with line and position.
    /// </summary>
    public class XmlParser
    {
        /// <summary>
        /// Parses XML text and returns its root element.
        /// </summary>
        public static XmlNode ParseDocument(ref string _Xml)
        {
            string s = _Xml;
            // A byte-order mark left at the start is skipped.
            int pos = s.Length > 0 && s[0] == '\uFEFF' ? 1 : 0;
            XmlNode root = null;
            XmlNode current = null;
            StringBuilder text = new StringBuilder();

            // The prefix tests run from most to least specific: "<!--" and "<![CDATA[" must be
            // checked before the general "<!", and "</" before the start-tag fallback.
            while (pos < s.Length)
            {
                // Character data is decoded as it is read; outside the root element only
                // whitespace may appear.
                if (s[pos] != '<')
                {
                    int end = s.IndexOf('<', pos);
                    if (end < 0) end = s.Length;
                    if (current != null)
                        text.Append(Decode(s, pos, end));
                    else if (s.Substring(pos, end - pos).Trim().Length > 0)
                        throw Error(s, pos, "Text is not allowed outside the root element.");
                    pos = end;
                }
                else if (string.CompareOrdinal(s, pos, "<!--", 0, 4) == 0)
                {
                    // Because comments are skipped without touching the buffer, "a<!--x-->b" gives
                    // the text "ab".
                    pos = SkipPast(s, pos, "-->");
                }
                else if (string.CompareOrdinal(s, pos, "<![CDATA[", 0, 9) == 0)
                {
                    if (current == null) throw Error(s, pos, "CDATA is not allowed outside the root element.");
                    int end = SkipPast(s, pos, "]]>");
                    // CDATA is appended raw, without entity decoding. For "<![CDATA[a<b]]>" at
                    // position 0, end is 15, so the 3 chars from 9 to 12, "a<b", are taken.
                    text.Append(s, pos + 9, end - 3 - (pos + 9));
                    pos = end;
                }
                else if (string.CompareOrdinal(s, pos, "<?", 0, 2) == 0)
                {
                    pos = SkipPast(s, pos, "?>");
                }
                else if (string.CompareOrdinal(s, pos, "<!", 0, 2) == 0)
                {
                    pos = SkipPast(s, pos, ">");
                }
                else if (string.CompareOrdinal(s, pos, "</", 0, 2) == 0)
                {
                    int nameEnd = ReadName(s, pos + 2);
                    string name = s.Substring(pos + 2, nameEnd - pos - 2);
                    if (current == null || name != current.Name)
                        throw Error(s, pos, "Unexpected end tag </" + name + ">" + (current != null ? ", expected </" + current.Name + ">." : "."));
                    pos = SkipSpaces(s, nameEnd);
                    if (pos >= s.Length || s[pos] != '>') throw Error(s, pos, "'>' expected.");
                    pos++;
                    // As in XmlBinaryParser, an element with children keeps no text of its own.
                    current.Text = current.ChildNodes.Count == 0 ? text.ToString() : string.Empty;
                    // Cleared so that text after this end tag is not added to the parent's text.
                    text.Length = 0;
                    current = current.ParentNode;
                }
                else
                {
                    // A start tag after the root element has closed would be a second root.
                    if (current == null && root != null) throw Error(s, pos, "There are multiple root elements.");
                    XmlElement elem = new XmlElement(current);
                    int nameEnd = ReadName(s, pos + 1);
                    elem.Name = s.Substring(pos + 1, nameEnd - pos - 1);
                    // ReadAttributes leaves pos on the '>' or on the '/' of "/>".
                    pos = ReadAttributes(s, nameEnd, elem);
                    if (current != null) current.AddChild(elem);
                    else root = elem;
                    // Any text the parent had gathered so far is dropped here, since a parent with
                    // children keeps no text anyway.
                    text.Length = 0;
                    // "/>" was already checked by ReadAttributes, so skipping two chars passes it;
                    // a self-closing element keeps empty Text and never becomes current.
                    if (s[pos] == '/')
                        pos += 2;
                    else
                    {
                        pos++;
                        current = elem;
                    }
                }
            }

            // Reaching the end with an element still open, or without any element at all, is an
            // error.
            if (current != null) throw Error(s, pos, "Unexpected end of file: element <" + current.Name + "> is not closed.");
            if (root == null) throw Error(s, pos, "Root element is missing.");
            return root;
        }

        /// <summary>
        /// Reads the attributes of a start tag up to its end and returns the position of the
        /// closing '>' or of the '/' of "/>".
        /// </summary>
        static int ReadAttributes(string s, int pos, XmlNode _Elem)
        {
            while (true)
            {
                pos = SkipSpaces(s, pos);
                if (pos >= s.Length) throw Error(s, pos, "Unexpected end of file in a start tag.");
                if (s[pos] == '>') return pos;
                if (s[pos] == '/')
                {
                    if (pos + 1 >= s.Length || s[pos + 1] != '>') throw Error(s, pos, "'>' expected.");
                    return pos;
                }
                int nameEnd = ReadName(s, pos);
                XmlAttribute attr = new XmlAttribute(_Elem);
                attr.Name = s.Substring(pos, nameEnd - pos);
                pos = SkipSpaces(s, nameEnd);
                if (pos >= s.Length || s[pos] != '=') throw Error(s, pos, "'=' expected after attribute " + attr.Name + ".");
                pos = SkipSpaces(s, pos + 1);
                if (pos >= s.Length || (s[pos] != '"' && s[pos] != '\'')) throw Error(s, pos, "Quoted value expected for attribute " + attr.Name + ".");
                // The value ends at the next occurrence of the opening quote char, so a value in
                // double quotes may contain an apostrophe and a value in single quotes may contain
                // a double quote.
                int end = s.IndexOf(s[pos], pos + 1);
                if (end < 0) throw Error(s, pos, "Unterminated value of attribute " + attr.Name + ".");
                attr.Text = Decode(s, pos + 1, end);
                // Attributes are appended in document order and duplicates are not rejected, so
                // GetNamedItem finds the first one.
                _Elem.AddAttribute(attr);
                pos = end + 1;
            }
        }

        static int ReadName(string s, int pos)
        {
            int end = pos;
            // Only these delimiters end a name, and no other check is made, so "a:b" is read as
            // one name; an empty name, as in "< a>", throws.
            while (end < s.Length && !char.IsWhiteSpace(s[end]) && s[end] != '>' && s[end] != '/' && s[end] != '=' && s[end] != '<')
                end++;
            if (end == pos) throw Error(s, pos, "Name expected.");
            return end;
        }

        static int SkipSpaces(string s, int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
            return pos;
        }

        static int SkipPast(string s, int pos, string _Terminator)
        {
            // The search starts two chars past the opening, since each caller's opening construct
            // is at least two chars long; the returned position is just past the terminator.
            int end = s.IndexOf(_Terminator, pos + 2, StringComparison.Ordinal);
            if (end < 0) throw Error(s, pos, "Unexpected end of file: \"" + _Terminator + "\" expected.");
            return end + _Terminator.Length;
        }

        /// <summary>
        /// Returns s[start..end) with entity and character references replaced.
        /// </summary>
        static string Decode(string s, int start, int end)
        {
            // For example, "a&lt;b&#65;" decodes to "a<bA"; a '&' without a ';' before end throws.
            StringBuilder sb = new StringBuilder(end - start);
            int pos = start;
            while (pos < end)
            {
                int amp = s.IndexOf('&', pos, end - pos);
                if (amp < 0)
                {
                    sb.Append(s, pos, end - pos);
                    break;
                }
                sb.Append(s, pos, amp - pos);
                int semi = s.IndexOf(';', amp, end - amp);
                if (semi < 0) throw Error(s, amp, "Unterminated entity reference.");
                string entity = s.Substring(amp + 1, semi - amp - 1);
                switch (entity)
                {
                    case "lt": sb.Append('<'); break;
                    case "gt": sb.Append('>'); break;
                    case "amp": sb.Append('&'); break;
                    case "quot": sb.Append('"'); break;
                    case "apos": sb.Append('\''); break;
                    default:
                        int code;
                        bool hex = entity.StartsWith("#x");
                        // Only a lower-case "#x" selects hex, so "&#X41;" fails to parse and
                        // throws, as does any code point above 0x10FFFF.
                        if (!entity.StartsWith("#") || !int.TryParse(entity.Substring(hex ? 2 : 1), hex ? System.Globalization.NumberStyles.AllowHexSpecifier : System.Globalization.NumberStyles.None, null, out code) || code < 0 || code > 0x10FFFF)
                            throw Error(s, amp, "Unknown entity reference &" + entity + ";.");
                        sb.Append(char.ConvertFromUtf32(code));
                        break;
                }
                pos = semi + 1;
            }
            return sb.ToString();
        }

        static System.Xml.XmlException Error(string s, int pos, string _Message)
        {
            // Line and column are both 1-based and only '\n' starts a new line, so "\r\n" line
            // breaks count once. The exception is returned rather than thrown, so callers write
            // "throw Error(...)".
            int line = 1, column = 1;
            for (int i = 0; i < pos && i < s.Length; i++)
            {
                if (s[i] == '\n') { line++; column = 1; }
                else column++;
            }
            return new System.Xml.XmlException(_Message, null, line, column);
        }
    }
}
