/*
 * Markup extension that returns the object stored under ResourceKey in the project resources when
 * XAML asks for the value.
 */
using System;
using System.Windows.Markup;

namespace Miviro.SiriusConfig
{
    public class Resource : MarkupExtension
    {
        public string ResourceKey { get; set; }

        public Resource(string resourceKey)
        {
            this.ResourceKey = resourceKey;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null or empty key returns null instead of querying.
            if (string.IsNullOrEmpty(this.ResourceKey))
                return null;
            return Properties.Resources.ResourceManager.GetObject(ResourceKey);
        }           
    }
}
