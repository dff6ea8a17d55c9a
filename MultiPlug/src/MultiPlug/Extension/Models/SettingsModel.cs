/*
 * Serializable bundle of an extension's name, template id, an untyped model with its Type, and the
 * GlobalView layout.
 */
using System;

namespace MultiPlug.Extension.Models
{
    [Serializable]
    public class SettingsModel
    {
        public string ExtensionName { get; set; }

        public string ExtensionTemplateId { get; set; }

        public Object ExtensionModel { get; set; }

        public Type ExtensionModelType { get; set; }

        public GlobalView LayoutModel { get; set; }
    }
}
