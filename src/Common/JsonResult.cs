/*
 * Data contracts that mirror the JSON image-search response. JsonResult wraps a ResponseData,
 * which holds a list of ResponseDataResult hits and a ResponseDataCursor whose pages describe
 * paging. No DataMember gives a Name, so each JSON key must match its property name exactly, which
 * is why the properties keep their lowercase and mixed-case spelling. SearchResultView is not
 * serialized and carries just the thumbnail and full image URLs for binding.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AutoBuddy.Common
{
    [DataContract]
    public class JsonResult
    {
        [DataMember]
        public ResponseData responseData { get; set; }

        [DataMember]
        public string responseDetails { get; set; }

        /// <summary>
        /// SearchCar uses the results only when this equals 200.
        /// </summary>
        [DataMember]
        public int responseStatus { get; set; }
    }

    [DataContract]
    public class ResponseData
    {
        [DataMember]
        public List<ResponseDataResult> results { get; set; }

        [DataMember]
        public ResponseDataCursor cursor { get; set; }
    }

    [DataContract]
    public class ResponseDataCursor
    {
        /// <summary>
        /// SearchCar reads only the count of this list, to decide whether to request another page.
        /// </summary>
        [DataMember]
        public List<ResponseDataCursorPage> pages { get; set; }

        [DataMember]
        public int currentPageIndex { get; set; }

        /// <summary>
        /// Typed as string; the shown code never reads it.
        /// </summary>
        [DataMember]
        public string estimatedResultCount { get; set; }

        [DataMember]
        public string moreResultsUrl { get; set; }
    }

    [DataContract]
    public class ResponseDataCursorPage
    {
        [DataMember]
        public string start { get; set; }

        [DataMember]
        public int label { get; set; }
    }

    [DataContract]
    public class ResponseDataResult
    {
        [DataMember]
        public string GsearchResultClass { get; set; }

        [DataMember]
        public string width { get; set; }

        [DataMember]
        public string height { get; set; }

        [DataMember]
        public string imageId { get; set; }

        [DataMember]
        public string tbWidth { get; set; }

        [DataMember]
        public string tbHeight { get; set; }

        [DataMember]
        public string unescapedUrl { get; set; }

        [DataMember]
        public string url { get; set; }

        [DataMember]
        public string visibleUrl { get; set; }

        [DataMember]
        public string title { get; set; }

        [DataMember]
        public string titleNoFormatting { get; set; }

        [DataMember]
        public string originalContextUrl { get; set; }

        [DataMember]
        public string content { get; set; }

        [DataMember]
        public string contentNoFormatting { get; set; }

        [DataMember]
        public string tbUrl { get; set; }
    }

    /// <summary>
    /// From each result, only tbUrl and url are copied into this type.
    /// </summary>
    public class SearchResultView
    {
        public string ThumbUrl { get; set; }

        public string ImageUrl { get; set; }
    }
}
