/*
 * Copies one style's target type, base chain, setters, triggers and resources into another, so
 * that several styles combine into one.
 */
using System;
using System.Windows;

namespace SCADA.CommonCtrl.WpfHelper
{

    static class StyleExtensions
    {
        public static void Merge(this Style style1, Style style2)
        {
            if (style1 == null)
            {
                throw new ArgumentNullException("style1");
            }
            if (style2 == null)
            {
                throw new ArgumentNullException("style2");
            }

            // Keeps the more derived target type: merging a Button style into a Control style
            // narrows the target to Button.
            if (style1.TargetType.IsAssignableFrom(style2.TargetType))
            {
                style1.TargetType = style2.TargetType;
            }

            // The base chain is merged first, so its setters come before the derived style's own.
            if (style2.BasedOn != null)
            {
                Merge(style1, style2.BasedOn);
            }

            foreach (var s in style2.Setters)
                style1.Setters.Add(s);

            foreach (var t in style2.Triggers)
                style1.Triggers.Add(t);

            // A resource key already present is overwritten by the style merged later.
            foreach (var key in style2.Resources.Keys)
                style1.Resources[key] = style2.Resources[key];
        }
    }
}
