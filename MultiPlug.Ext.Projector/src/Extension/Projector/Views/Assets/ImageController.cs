/*
 * Serves two embedded PNG resources by file name, converting the image to bytes on every request.
 */
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Http;
using Res = MultiPlug.Ext.Projector.Properties.Resources;

namespace MultiPlug.Extension.Projector.Views.Assets
{
    [Route("images/*")]
    class ImageController : Controller
    {
        public Response Get(string theName)
        {
            System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();

            // Names must match exactly, case included; dashboard.png and projector.png are the
            // only ones known.
            if (theName == "dashboard.png")
            {
                return new Response
                {

                    RawBytes = (byte[])converter.ConvertTo(Res.dashboard, typeof(byte[])),

                    MediaType = "image/png"
                };
            }
            else if (theName == "projector.png")
            {
                return new Response
                {

                    RawBytes = (byte[])converter.ConvertTo(Res.projector, typeof(byte[])),

                    MediaType = "image/png"
                };
            }
            // Any other name yields a null Response.
            return null;
        }
    }
}
