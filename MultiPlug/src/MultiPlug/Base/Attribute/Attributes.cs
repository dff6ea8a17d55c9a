using System;

namespace MultiPlug.Base.Attribute
{
    /// <summary>
    /// The route of a controller below its view; a trailing "*" hands the rest of the path to Get.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RouteAttribute : System.Attribute
    {
        public RouteAttribute(string theRoute)
        {
            Route = theRoute;
        }

        public string Route { get; private set; }
    }

    /// <summary>
    /// Marks a handler that only an authorised user may call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AuthoriseAttribute : System.Attribute
    {
    }
}
