/*
 * Holds the extensions' KeyValuesJson array; setting it also assigns the same array to the
 * inherited NestedMarshalByRefObjects.
 */
using MultiPlug.Base;
using MultiPlug.Base.Exchange;

namespace TorveBex.MultiPlug.Extension.Version1.Configuration
{
    public class Configuration : MultiPlugBase
    {
        private KeyValuesJson[] m_Values;

        public KeyValuesJson[] Extensions
        {
            get { return m_Values; }
            set { m_Values = value; NestedMarshalByRefObjects = value; }
        }
    }
}
