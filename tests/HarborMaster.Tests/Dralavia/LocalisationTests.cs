using Xunit;

namespace HarborMaster.Tests.Dralavia
{
    public class LocalisationTests : DralaviaTestData
    {
        [Fact]
        public void TextsComeInTheSetLanguageWithArgumentsAndFallBackToTheDefault()
        {
            CDralaviaLocaXmlIO.XmlPath = "Assets/Resources/Data/texts.xml";
            // The store is a singleton that another test may have filled with other texts.
            CDralaviaLocaXmlIO.GetInstance().ReloadLocaData(CDralaviaFileLoader.GetInstance().LoadXmlFile(CDralaviaLocaXmlIO.XmlPath));
            CDralaviaLocaManager loca = CDralaviaLocaManager.GetInstance();
            loca.IO = CDralaviaLocaManager.IOType.XML;
            loca.Language = "deu";
            loca.DefaultLanguage = "eng";

            Assert.Equal("Willkommen im Hafen", loca.Get(1));
            Assert.Equal("3 Schiffe in 5 Tagen", loca.Get(2, 3, 5));
            // No German text: the English one, with #R turned into a line break.
            Assert.Equal("English only\nsecond line", loca.Get(3));
            Assert.Equal("###(99)", loca.Get(99));
        }
    }
}
