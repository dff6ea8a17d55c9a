/*
 * Abstract base that joins MultiPlugBase with IExtension and redeclares every IExtension member,
 * inherited ones included, as abstract. A concrete extension must therefore supply its own events,
 * subscriptions, views, configuration loading and lifecycle methods.
 */
using System;
using System.Collections.Generic;
using TorveBex.MultiPlug.Extension.Comms;
using MultiPlug.Extension.Core.Views;
using MultiPlug.Base;
using MultiPlug.Base.Exchange;

namespace MultiPlug.Extension.Core
{
    public abstract class ExtensionBase : MultiPlugBase, IExtension
    {
        public abstract event EventHandler<List<Event>> EventsUpdated;

        public abstract event EventHandler<MultiPlugType<ViewBase[]>> AppsUpdated;
        public abstract event EventHandler<List<Subscription>> SubscriptionsUpdated;

        public abstract List<Event> Events { get; }

        public abstract List<Subscription> Subscriptions { get; }

        public abstract MultiPlugType<ViewBase[]> Apps { get; }


        public abstract void Load(KeyValuesJson[] config);

        public abstract void Initialise();
        public abstract void Start();
        public abstract void Stop();
        public abstract object Save();
        
        /// <summary>
        /// Receives the platform's UnhandledExceptionEventArgs, so each subclass decides how it
        /// reacts to an unhandled exception.
        /// </summary>
        public abstract void OnUnhandledException(UnhandledExceptionEventArgs args);
    }
}
