/*
 * Serializable bundle of the GlobalView layout with an extension's template id, untyped model,
 * that model's Type and name.
 */
using System;

namespace MultiPlug.Extension.Models
{
    [Serializable]
    public class WebAppModel
    {
        public GlobalView LayoutModel { get; set; }

        public string ExtensionTemplateId { get; set; }

        public Object ExtensionModel { get; set; }

        public Type ExtensionModelType { get; set; }

        public string ExtensionName { get; set; }
    }
}
