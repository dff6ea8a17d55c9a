/*
 * Reads the files embedded in the assembly under this class's namespace. Each view is returned as
 * its full text and each image as a new Bitmap. Nothing is cached, so every property access opens
 * the resource again.
 */
using System.Drawing;
using System.IO;

namespace MultiPlug.Ext.Projector.Properties
{
        /// <summary>
        /// The views and images embedded in the assembly from this folder.
        /// </summary>
        internal static class Resources
        {
                internal static string Discovery { get { return Text("Discovery.cshtml"); } }

                internal static string DynamicApp { get { return Text("DynamicApp.cshtml"); } }

                internal static string Home { get { return Text("Home.cshtml"); } }

                /// <summary>
                /// Each access decodes a fresh Bitmap from a newly opened stream, so every caller
                /// gets its own copy.
                /// </summary>
                internal static Bitmap dashboard { get { return new Bitmap(Open("dashboard.png")); } }

                internal static Bitmap projector { get { return new Bitmap(Open("projector.png")); } }

                private static Stream Open(string theName)
                {
                        // A name that matches no embedded resource yields a null stream, which
                        // StreamReader and Bitmap reject with an exception.
                        return typeof(Resources).Assembly.GetManifestResourceStream(typeof(Resources).Namespace + "." + theName);
                }

                private static string Text(string theName)
                {
                        // Disposing the reader also closes the resource stream.
                        using (var Reader = new StreamReader(Open(theName)))
                        {
                                return Reader.ReadToEnd();
                        }
                }
        }
}
