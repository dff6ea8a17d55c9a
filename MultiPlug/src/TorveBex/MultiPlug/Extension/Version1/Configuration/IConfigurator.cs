/*
 * Contract to load and save a Configuration, with an event whose argument is a Configuration.
 */
using System;

namespace TorveBex.MultiPlug.Extension.Version1.Configuration         
{
    public interface IConfigurator
    {
        event EventHandler<Configuration> ConfigurationUpdate;

        void ConfigurationLoad();

        void ConfigurationSave( Configuration Config );
    }
}
