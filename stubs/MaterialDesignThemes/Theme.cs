// A stand-in for the packages MaterialDesignThemes and MaterialDesignColors, not the packages.
// It holds only the members WLSDMonitor's App.xaml.cs calls: the swatch's colours are put into
// the application's resources as brushes.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MaterialDesignColors
{
    public enum MaterialDesignColor
    {
        Blue500,
    }

    public static class SwatchHelper
    {
        public static IDictionary<MaterialDesignColor, Color> Lookup { get; } = new Dictionary<MaterialDesignColor, Color>
        {
            { MaterialDesignColor.Blue500, Color.FromRgb(0x21, 0x96, 0xF3) },
        };
    }
}

namespace MaterialDesignThemes.Wpf
{
    public interface IBaseTheme
    {
        Color MaterialDesignPaper { get; }
        Color MaterialDesignBody { get; }
    }

    public class MaterialDesignLightTheme : IBaseTheme
    {
        public Color MaterialDesignPaper => Colors.White;
        public Color MaterialDesignBody => Color.FromArgb(0xDD, 0x00, 0x00, 0x00);
    }

    public class Theme
    {
        public IBaseTheme Base { get; private set; }
        public Color PrimaryMid { get; private set; }
        public Color SecondaryMid { get; private set; }

        public static Theme Create(IBaseTheme baseTheme, Color primary, Color secondary)
        {
            return new Theme { Base = baseTheme, PrimaryMid = primary, SecondaryMid = secondary };
        }
    }

    public static class ResourceDictionaryExtensions
    {
        /// <summary>
        /// This stub sets only four brushes, unlike MaterialDesignThemes, whose SetTheme also sets
        /// the light and dark hue brushes, their foregrounds and the rest of the base theme's
        /// brushes.
        /// </summary>
        public static void SetTheme(this ResourceDictionary resourceDictionary, Theme theme)
        {
            resourceDictionary["PrimaryHueMidBrush"] = new SolidColorBrush(theme.PrimaryMid);
            resourceDictionary["SecondaryHueMidBrush"] = new SolidColorBrush(theme.SecondaryMid);
            resourceDictionary["MaterialDesignPaper"] = new SolidColorBrush(theme.Base.MaterialDesignPaper);
            resourceDictionary["MaterialDesignBody"] = new SolidColorBrush(theme.Base.MaterialDesignBody);
        }
    }
}
