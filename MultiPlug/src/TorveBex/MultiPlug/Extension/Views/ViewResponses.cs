/*
 * ResponseBase gives responses a status code and an optional Location URI; CResource pairs raw
 * bytes with a media type.
 */
using System.Net;
using MultiPlug.Base;

namespace TorveBex.MultiPlug.Extension.Views
{
    public abstract class ResponseBase : MultiPlugBase
    {
        public HttpStatusCode StatusCode { get; set; }

        public System.Uri Location { get; set; }

        /// <summary>
        /// Every subclass starts at 200 OK; Location stays null until set.
        /// </summary>
        public ResponseBase()
        {
            // Default Status Code
            StatusCode = HttpStatusCode.OK;
        }
    }


    public class CResource : MultiPlugBase
    {
        public byte[] ResourceBytes { get; set; }
        public string MediaType { get; set; }
    }
}
