// Stand-in for the MaterialDesignThemes package's icons: PackIcon shows the Kind that the
// program uses as a plain text glyph, and the two theme dictionaries are plain ones.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind { WindowMaximize, Alert, Error, Help, HelpCircle }

    public class PackIcon : ContentControl
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
            new PropertyMetadata(PackIconKind.Help, (d, e) => ((PackIcon)d).Content = Glyph((PackIconKind)e.NewValue)));

        public PackIcon()
        {
            Content = Glyph(Kind);
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Center;
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        /// <summary>
        /// Unlike MaterialDesignThemes, whose PackIcon draws a vector shape for each Kind, this
        /// stub shows a short text string as its content.
        /// </summary>
        private static string Glyph(PackIconKind kind)
        {
            switch (kind)
            {
                case PackIconKind.WindowMaximize: return "\u25A1";
                case PackIconKind.Alert: return "!";
                case PackIconKind.Error: return "\u00D7";
                default: return "?";
            }
        }
    }
}
