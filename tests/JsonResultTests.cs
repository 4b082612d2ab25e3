/*
 * Writes a sample image search response as UTF-8 and reads it back with DataContractJsonSerializer
 * into JsonResult. It then checks the status, the null details, both results with their URLs and
 * title, and the cursor's pages and count.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using AutoBuddy.Common;
using Xunit;

namespace AutoBuddy.Tests
{
    public class JsonResultTests
    {
        [Fact]
        public void ReadsAnImageSearchResponseAsSearchCarDoes()
        {
            // The second result carries only url and tbUrl, so the read must allow absent members;
            // label is a JSON number while start and estimatedResultCount are strings, matching
            // the types the asserts expect.
            var json = "{\"responseData\":{\"results\":[" +
                "{\"GsearchResultClass\":\"GimageSearch\",\"width\":\"800\",\"height\":\"600\",\"tbWidth\":\"120\",\"tbHeight\":\"90\"," +
                "\"url\":\"http://img.example/car1.jpg\",\"tbUrl\":\"http://tb.example/car1.jpg\",\"titleNoFormatting\":\"车 1\"}," +
                "{\"url\":\"http://img.example/car2.jpg\",\"tbUrl\":\"http://tb.example/car2.jpg\"}]," +
                "\"cursor\":{\"pages\":[{\"start\":\"0\",\"label\":1},{\"start\":\"8\",\"label\":2}],\"currentPageIndex\":0," +
                "\"estimatedResultCount\":\"1200\",\"moreResultsUrl\":\"http://search.example/more\"}}," +
                "\"responseDetails\":null,\"responseStatus\":200}";

            JsonResult jsonResult;
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] bs = new UTF8Encoding().GetBytes(json);
                stream.Write(bs, 0, bs.Length);
                // Write leaves the position at the end, where ReadObject would find nothing, so
                // the stream is rewound first.
                stream.Position = 0;
                jsonResult = (JsonResult)new DataContractJsonSerializer(typeof(JsonResult)).ReadObject(stream);
            }

            Assert.Equal(200, jsonResult.responseStatus);
            Assert.Null(jsonResult.responseDetails);
            Assert.Equal(2, jsonResult.responseData.results.Count);
            Assert.Equal("http://tb.example/car1.jpg", jsonResult.responseData.results[0].tbUrl);
            Assert.Equal("http://img.example/car2.jpg", jsonResult.responseData.results[1].url);
            // The Chinese title checks that non-ASCII text survives the UTF-8 round trip.
            Assert.Equal("车 1", jsonResult.responseData.results[0].titleNoFormatting);
            Assert.Equal(2, jsonResult.responseData.cursor.pages.Count);
            Assert.Equal(2, jsonResult.responseData.cursor.pages[1].label);
            Assert.Equal("1200", jsonResult.responseData.cursor.estimatedResultCount);
        }
    }
}
