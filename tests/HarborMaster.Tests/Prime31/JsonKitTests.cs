/*
 * Tests the Prime31 JSON helpers. Encoding a dictionary or list and decoding it gives back equal
 * values, including escaped quotes, newlines, non-ASCII text, doubles, booleans and null.
 * logObject writes tab-indented JSON to the console. Malformed text, or JSON that is not an
 * object, decodes to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Prime31;
using Xunit;

namespace HarborMaster.Tests.Prime31
{
    public class JsonKitTests
    {
        [Fact]
        public void DictionaryAndListRoundTripThroughJson()
        {
            // The whole numbers are written as long because decoding must return them as long; an
            // int would not compare equal to the decoded value.
            var list = new List<object> { 1L, "two \"quoted\"\n", 2.5, true, null };
            var dict = new Dictionary<string, object> { { "name", "Hafen \u00e9" }, { "items", list }, { "nested", new Dictionary<string, object> { { "n", 7L } } } };

            var json = Json.encode(dict);
            var back = json.dictionaryFromJson();

            Assert.Equal("Hafen \u00e9", back["name"]);
            Assert.Equal(list, (List<object>)back["items"]);
            Assert.Equal(7L, ((Dictionary<string, object>)back["nested"])["n"]);
            Assert.Equal(list, (List<object>)Json.decode(Json.encode(list)));
            // Re-encoding the decoded dictionary must give the same text, which also checks that
            // key order survives decoding.
            Assert.Equal(json, Json.encode(back));
        }

        [Fact]
        public void LogObjectPrintsIndentedJson()
        {
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is captured here, and it is restored in finally so that a failing log
            // call does not leave later output going into this writer.
            Console.SetOut(output);
            try
            {
                Utils.logObject(new Dictionary<string, object> { { "a", 1 }, { "b", new List<object> { "x" } } });
            }
            finally
            {
                Console.SetOut(console);
            }

            // Line endings are normalised to \n so the expected layout matches on platforms that
            // write \r\n.
            Assert.Contains("{\n\t\"a\": 1,\n\t\"b\": [\n\t\t\"x\"\n\t]\n}", output.ToString().Replace("\r\n", "\n"));
        }

        [Fact]
        public void MalformedJsonDecodesToNull()
        {
            Assert.Null("{\"a\":1,".dictionaryFromJson());
            Assert.Null("{\"a\" 1}".dictionaryFromJson());
            // An array is valid JSON but not an object, so dictionaryFromJson also returns null
            // for it.
            Assert.Null("[1,2]".dictionaryFromJson());
        }
    }
}
