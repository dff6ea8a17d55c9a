/*
 * Request contexts and base classes for route handlers. ContextGet carries the user, query string,
 * URIs and theme, and ContextPost adds form data. GetHandler and PostHandler each expose a route
 * with a handling method, and PostResponseBase ties ResponseBase to IPostResponse.
 */
using System.Collections.Generic;
using MultiPlug.Base;
using System.Reflection;
using System.Security.Principal;
using System;

namespace TorveBex.MultiPlug.Extension.Version1.WebViews
{
    public class ContextGet : MultiPlugBase
    {
        public IPrincipal User { get; set; }

        public IEnumerable<KeyValuePair<string, string>> QueryString { get; set; }

        public Uri Request { get; set; }

        public Uri Referrer { get; set; }

        public string Theme { get; set; }
    }

    public class ContextPost : ContextGet
    {
        public IEnumerable<KeyValuePair<string, string>> FormData { get; set; }
    }

    public abstract class GetHandler : MultiPlugBase, IGetHandler
    {
        public abstract string Route { get; }

        public abstract global::MultiPlug.Base.Http.Response Get( ContextGet theContext );

        public bool Authorize()
        {
            // True only when the runtime type, or a base class it inherits from, carries
            // AuthoriseAttribute; the handler's state plays no part.
            return System.Attribute.IsDefined(this.GetType(), typeof(global::MultiPlug.Base.Attribute.AuthoriseAttribute));
        }
    }

    public abstract class PostHandler : MultiPlugBase, IPostHandler
    {
        /// <summary>
        /// Settable separately from the argument passed to Post; nothing here assigns it.
        /// </summary>
        public ContextPost Context { get; set; }

        public abstract string Route { get; }

        public abstract PostResponseBase Post( ContextPost theContext );
    }

    public abstract class PostResponseBase : Extension.Views.ResponseBase, IPostResponse
    {
    }
}
