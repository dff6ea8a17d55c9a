/*
 * Declares the view contracts: IApp publishes an array of views with an event for changes,
 * IViewBase reads a view's identity, kind and controllers, and IViewCopy is a settable form
 * without controllers.
 */
using System;
using System.Collections.Generic;
using MultiPlug.Base.Http;
using MultiPlug.Base.Exchange;

namespace MultiPlug.Extension.Core.Views
{
    public interface IApp
    {
        MultiPlugType<ViewBase[]> Apps { get; }
        event EventHandler<MultiPlugType<ViewBase[]>> AppsUpdated;
    }

    public interface IViewBase
    {
        Guid Id { get; }
        string Name { get; }
        bool isPartial { get; }
        ViewType Type { get; }
        IEnumerable<Controller> Controllers { get; }
    }

    public interface IViewCopy
    {
        Guid Id { get; set; }
        string Name { get; set; }
        bool isPartial { get; set; }
        ViewType Type { get; set; }
    }

    public enum ViewType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named member.
        /// </summary>
        App = 1,
        Settings = 2,
        Assets = 3,
        Api = 4,
        Doc = 5
    }
}
