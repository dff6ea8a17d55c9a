using System;
using System.Collections.Generic;
using MultiPlug.Base.Exchange;
using TorveBex.MultiPlug.Extension.Version1.WebViews;

namespace MultiPlug.Base.Http
{
    /// <summary>
    /// Base of a view's controllers. The host finds them by their RouteAttribute, sets Context and
    /// calls their Get or Post.
    /// </summary>
    public abstract class Controller : MultiPlugBase
    {
        public ContextPost Context { get; set; }
    }

    /// <summary>
    /// What a controller answers: a page (Template with its Model), raw bytes or a redirect.
    /// </summary>
    public class Response : TorveBex.MultiPlug.Extension.Views.ResponseBase
    {
        public object Model { get; set; }

        public Type ModelType { get; set; }

        /// <summary>
        /// The template's id and its Razor text.
        /// </summary>
        public KeyValuePair<string, string> Template { get; set; }

        public string HeadMarkUp { get; set; }

        public Event[] Events { get; set; }

        public Subscription[] Subscriptions { get; set; }

        public byte[] RawBytes { get; set; }

        public string MediaType { get; set; }
    }
}
