/*
 * Concrete view types: ViewCopy is a settable record of a view's id, name, kind and partial flag,
 * ViewResponse adds an HTTP response and Razor content, and ViewBase is the abstract read-only
 * view that also lists its controllers.
 */
using System;
using System.Collections.Generic;
using MultiPlug.Base;
using MultiPlug.Base.Http;
using MultiPlug.Base.Exchange;

namespace MultiPlug.Extension.Core.Views
{
    public class ViewCopy : MultiPlugBase, IViewCopy
    {
        public Guid Id { get; set; }
        public ViewType Type { get; set; }
        public bool isPartial { get; set; }
        public string Name { get; set; }
    }

    public class ViewResponse : ViewCopy
    {
        public Response Response { get; set; }
        public MultiPlugType<string> Razor { get; set; }
    }

    public abstract class ViewBase : MultiPlugBase, IViewBase
    {
        public abstract Guid Id { get; }
        public abstract ViewType Type { get; }
        public abstract bool isPartial { get; }
        public abstract string Name { get; }
        public abstract IEnumerable<Controller> Controllers { get; }
    }
}
