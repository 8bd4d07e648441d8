/*
 * Builds a single Style at XAML load time by merging several style resources, named in a
 * space-separated list, in list order through StyleExtensions.Merge.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace SCADA.CommonCtrl.WpfHelper
{
    [MarkupExtensionReturnType(typeof(Style))]
    public class MultiStyleExtension : MarkupExtension
    {
        private readonly string[] _resourceKeys;

        public MultiStyleExtension(string inputResourceKeys)
        {
            if (string.IsNullOrWhiteSpace(inputResourceKeys))
            {
                throw new ArgumentNullException("inputResourceKeys");
            }

            // Repeated spaces are dropped, so "Base  Big" gives the two keys "Base" and "Big".
            _resourceKeys = inputResourceKeys.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (_resourceKeys.Length == 0)
            {
                throw new ArgumentException();
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var result = new Style();

            foreach (var key in _resourceKeys)
            {
                object resourceKey = key;
                // A "." stands for the target element's own type, which is the key of an implicit
                // style; on a Button it pulls in the style keyed by typeof(Button).
                if (key == ".")
                {
                    var targetProvider = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
                    resourceKey = targetProvider.TargetObject.GetType();
                }

                // Each key is resolved as a StaticResource, and a result that is not a Style
                // throws.
                var style = new StaticResourceExtension(resourceKey).ProvideValue(serviceProvider) as Style;
                if (style == null)
                {
                    throw new ArgumentException();
                }

                result.Merge(style);
            }

            return result;
        }
    }
}
