/*
 * Loads XML test data through the file loader and reads it with XmlHelper, whose Parse methods
 * return false for a missing attribute or for a value that does not parse. A malformed file must
 * raise an XmlException carrying its line number, and a missing file a plain Exception.
 */
using System;
using System.Globalization;
using Dralavia.Xml;
using Xunit;

namespace HarborMaster.Tests.Dralavia
{
    public class XmlDataTests : DralaviaTestData
    {
        [Fact]
        public void DataFileLoadsThroughFileLoaderAndReadsWithXmlHelper()
        {
            XmlDocument doc = CDralaviaFileLoader.GetInstance().LoadXmlFile("Assets/Resources/Data/ships.xml");
            XmlElement root = doc.DocumentElement;
            XmlNodeList ships = root.GetChildElements("ship");

            int version, id;
            string name;
            bool premium;
            XmlNodeType kind;
            Assert.True(XmlHelper.ParseInt(root, "version", out version));
            Assert.Equal(2, version);
            Assert.Equal(2, ships.Count);
            Assert.True(XmlHelper.ParseString(ships[0], "name", out name));
            Assert.Equal("Tug & Tow", name);
            Assert.True(XmlHelper.ParseBool(ships[0], "premium", out premium) && premium);
            Assert.True(XmlHelper.ParseEnum(ships[0], "kind", out kind));
            Assert.Equal(XmlNodeType.Element, kind);
            // The invariant culture keeps the decimal point independent of the machine's locale.
            Assert.Equal(1.5f, Convert.ToSingle(ships[0].ChildNodes.GetNamedItem("speed").InnerText, CultureInfo.InvariantCulture));
            Assert.Equal("<raw> & text AB", ships[0].ChildNodes.GetNamedItemSafe("note").InnerText);
            // A value that does not parse and a missing attribute both report false.
            Assert.False(XmlHelper.ParseInt(ships[1], "id", out id));
            Assert.False(XmlHelper.ParseBool(ships[1], "premium", out premium));
        }

        [Fact]
        public void MalformedOrMissingFileReportsItsError()
        {
            // Assert.Throws matches the exact type, so a subclass of XmlException would fail here.
            var broken = Assert.Throws<System.Xml.XmlException>(() => CDralaviaFileLoader.GetInstance().LoadXmlFile("Assets/Resources/Data/broken.xml"));
            // Line numbers are one-based, so this points at the file's third line.
            Assert.Equal(3, broken.LineNumber);
            Assert.Contains("expected </ship>", broken.Message);

            // The match is exact again: a FileNotFoundException or any other subclass would not
            // satisfy this.
            var missing = Assert.Throws<Exception>(() => CDralaviaFileLoader.GetInstance().LoadXmlFile("Assets/Resources/Data/absent.xml"));
            Assert.Contains("could not be loaded", missing.Message);
        }
    }
}
