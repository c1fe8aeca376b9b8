/*
 * XAML markup extension that turns a Source string into an image loaded from an embedded resource
 * with that name.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalvaNia.Renders
{
    /// <summary>
    /// Because Source is the content property, XAML can give the resource name positionally,
    /// without writing Source=.
    /// </summary>
    [ContentPropertyAttribute("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // With no Source set, it returns null instead of building an image source.
            if (Source == null)
            {
                return null;
            }

            return ImageSource.FromResource(Source);
        }
    }
}
