/*
 * Holds one leaderboard's name and level range, read at construction from an XML element's name
 * field and level attribute.
 */
using UnityEngine;
using Dralavia;
using Dralavia.Utils;
using Dralavia.Xml;

namespace HarborMaster {
    sealed class CRLeaderboards {

        public string name;
        public IntRange levelRange;

        public CRLeaderboards(XmlNode node) {
            ParseNode(node);
        }

        void ParseNode(XmlNode node) {
            // The node must be an XmlElement.
            var elem = node as XmlElement;
            XmlHelper.ParseString(elem, "name", out name);
            levelRange = IntRange.Parse(elem.GetAttributeSafe("level"));
        }
    }
}
