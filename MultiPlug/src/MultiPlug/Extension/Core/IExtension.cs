/*
 * Combines IEndpoint's events, subscriptions and Load with IApp's views, then adds Initialise,
 * Start, Stop, an untyped Save result and unhandled-exception handling.
 */
using System;
using MultiPlug.Base;
using MultiPlug.Base.Http;
using MultiPlug.Base.Exchange;
using MultiPlug.Extension.Core.Views;

namespace MultiPlug.Extension.Core
{
    public interface IExtension : TorveBex.MultiPlug.Extension.Comms.IEndpoint, MultiPlug.Extension.Core.Views.IApp
    {
        void Start();

        void Stop();

        object Save();

        void Initialise();

        void OnUnhandledException( System.UnhandledExceptionEventArgs args );
    }
}
