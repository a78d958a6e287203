/*
 * Runs the Radial Colors effect from the console the way a host would. Main takes an optional UI
 * culture and hands the paths and settings to Run. Run loads the PNG into a surface and gives it
 * to the effect as its environment. It then builds and prints the effect's properties, dialog
 * controls and window text, and applies each Name=Value argument through the same checked property
 * setters the dialog uses. Finally it renders four horizontal strips, one call each, and saves the
 * destination through a bitmap that shares its pixels. Exit code 0 means the file was written, 1
 * means a bad setting, and 2 means wrong arguments.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Text;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using RadialcolorsEffect;

namespace RadialcolorsExample
{
    // Does Paint.NET's part for the Radial Colors effect: shows its menu entry, support info and
    // dialog, applies the settings given as the dialog would, and renders it in bands onto a picture.
    internal static class Program
    {
        /// <summary>
        /// The number of horizontal strips the image is cut into for rendering; the arithmetic in
        /// Run spreads the rows over them.
        /// </summary>
        private const int Bands = 4;

        private static int Main(string[] args)
        {
            // No byte-order mark is written, and French or Russian labels reach the console as
            // UTF-8.
            Console.OutputEncoding = new UTF8Encoding(false);
            // For example, "--lang fr in.png out.png" sets French and leaves "in.png out.png". A
            // lone "--lang" is not taken as the flag and ends up at the usage message.
            if (args.Length > 1 && args[0] == "--lang")
            {
                CultureInfo.CurrentUICulture = new CultureInfo(args[1]);
                args = args.Skip(2).ToArray();
            }
            if (args.Length < 2)
            {
                Console.WriteLine("usage: RadialcolorsExample.exe [--lang fr|ru] IN.png OUT.png [Property=Value ...]");
                return 2;
            }
            return Run(args[0], args[1], args.Skip(2).ToArray());
        }

        // Kept apart from Main, so that the effect reads the UI culture only once it is set.
        private static int Run(string inPath, string outPath, string[] settings)
        {
            var effect = new RadialcolorsFx();
            // Finds the support info the way a host does: the attribute names a type, which is
            // created with its parameterless constructor.
            var attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(typeof(RadialcolorsFx), typeof(PluginSupportInfoAttribute));
            var info = (IPluginSupportInfo)Activator.CreateInstance(attribute.PluginSupportInfoProvider);
            Console.WriteLine("Effects > {0} > {1}", effect.SubMenuName, effect.Name);
            Console.WriteLine("{0} {1}, {2}: {3}", info.DisplayName, info.Version, info.Author, info.Copyright.Replace('\n', ' '));

            using (Surface source = Load(inPath))
            using (var destination = new Surface(source.Width, source.Height))
            {
                // Set before the property collection and config UI are built, because the Offset
                // control's image underlay takes the size of this surface.
                effect.EnvironmentParameters = new EffectEnvironmentParameters(source);
                PropertyCollection props = effect.CreatePropertyCollection();
                ControlInfo configUI = effect.CreateConfigUI(props);
                PropertyCollection window = effect.CreateWindowProperties();

                Console.WriteLine();
                Console.WriteLine("[{0}]", window[ControlInfoPropertyNames.WindowTitle].Value);
                foreach (Property property in props)
                {
                    PropertyControlInfo control = configUI.FindControlForPropertyName(property.Name);
                    var label = (string)control.ControlProperties[ControlInfoPropertyNames.DisplayName];
                    // A control with an empty label, such as the Lines check box, shows its
                    // Description instead.
                    if (label.Length == 0)
                    {
                        label = (string)control.ControlProperties[ControlInfoPropertyNames.Description];
                    }
                    if (control.ValueDisplayNames.Count > 0)
                    {
                        // ValueDisplayNames is keyed by the boxed enum value, and boxed enums
                        // compare by value, so the current choice's text is found.
                        Console.WriteLine("  {0}: {1} ({2})", label, control.ValueDisplayNames[property.Value], string.Join(" | ", control.ValueDisplayNames.Values));
                    }
                    else
                    {
                        // Pairs print as "x,y" in the invariant culture, which is the form Parse
                        // accepts, so a printed value can be passed back as a setting.
                        Console.WriteLine("  {0}: {1}", label, Format(property.Value));
                    }
                }
                Console.WriteLine();
                Console.WriteLine(window[ControlInfoPropertyNames.WindowHelpContent].Value);
                Console.WriteLine();

                foreach (string setting in settings)
                {
                    // A count of 2 keeps any further '=' in the value. The name must match the
                    // property name's ToString exactly, as in "Ratio=1".
                    string[] nameValue = setting.Split(new[] { '=' }, 2);
                    Property property = props.FirstOrDefault(p => p.Name.ToString() == nameValue[0]);
                    // A setting with no '=' is refused the same way as an unknown name.
                    if (property == null || nameValue.Length < 2)
                    {
                        Console.WriteLine("{0}: no such property", setting);
                        return 1;
                    }
                    try
                    {
                        // Parse gives the value the default's exact type, because the setter
                        // refuses any other type and any value outside the property's range.
                        property.Value = Parse(property.DefaultValue, nameValue[1]);
                    }
                    catch (Exception e)
                    {
                        // Only the first line is printed; an ArgumentOutOfRangeException's message
                        // adds the parameter name and the actual value on further lines.
                        Console.WriteLine("{0}: {1}", setting, e.Message.Split('\n')[0]);
                        return 1;
                    }
                }

                // The token wraps the same collection the settings were written into, so the
                // render uses them.
                effect.SetRenderInfo(new PropertyBasedEffectConfigToken(props), new RenderArgs(destination), new RenderArgs(source));
                // The multiplication comes before the division, so the strips meet with no gap.
                // Height 10 gives rows 0-2, 2-5, 5-7 and 7-10. Height 2 gives two empty strips.
                Rectangle[] bands = Enumerable.Range(0, Bands)
                    .Select(i => Rectangle.FromLTRB(0, source.Height * i / Bands, source.Width, source.Height * (i + 1) / Bands))
                    .ToArray();
                for (int i = 0; i < bands.Length; i++)
                {
                    // Each strip is its own call, with length 1, the way a host splits the work.
                    effect.Render(bands, i, 1);
                }
                // The bitmap aliases the destination's pixels, and ColorBgra's B, G, R, A order
                // matches Format32bppArgb in memory. The bitmap is disposed before the surface
                // frees them.
                using (Bitmap bitmap = destination.CreateAliasedBitmap())
                {
                    bitmap.Save(outPath, ImageFormat.Png);
                }
                Console.WriteLine("Wrote {0}x{1} pixels to {2}", destination.Width, destination.Height, outPath);
            }
            return 0;
        }

        private static Surface Load(string path)
        {
            using (var image = new Bitmap(path))
            {
                var surface = new Surface(image.Width, image.Height);
                using (Bitmap bitmap = surface.CreateAliasedBitmap())
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // SourceCopy writes the file's alpha as it is, instead of blending it over
                    // what the surface holds. The surface keeps the pixels after both bitmaps are
                    // disposed.
                    graphics.CompositingMode = CompositingMode.SourceCopy;
                    graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                }
                return surface;
            }
        }

        private static object Parse(object defaultValue, string text)
        {
            if (defaultValue is Pair<double, double>)
            {
                // Parses "x,y", for example "0.5,-0.25". Text with no comma throws
                // IndexOutOfRangeException, which Run reports, and any third number is ignored.
                double[] xy = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return Pair.Create(xy[0], xy[1]);
            }
            if (defaultValue is Enum)
            {
                // Enum names are case-sensitive here; a numeric string is accepted too.
                return Enum.Parse(defaultValue.GetType(), text);
            }
            // This covers int, double and bool, such as "200" or "true", always in the invariant
            // culture.
            return Convert.ChangeType(text, defaultValue.GetType(), CultureInfo.InvariantCulture);
        }

        private static string Format(object value)
        {
            // Anything other than a double pair goes through Convert.ToString.
            var pair = value as Pair<double, double>;
            return pair != null
                ? string.Format(CultureInfo.InvariantCulture, "{0},{1}", pair.First, pair.Second)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
