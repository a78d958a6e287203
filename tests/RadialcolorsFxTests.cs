/*
 * Each test builds a fresh effect through CreateEffect, which sets the UI culture and the
 * plug-in's static culture name before construction. The tests then make the host's calls in the
 * host's order: properties, config UI and window properties for the dialog tests, or SetRenderInfo
 * followed by Render for the pixel tests. The pixel tests share Render, which fixes the three
 * levels and lets each test change more settings before drawing an 8x8 destination in two
 * rectangles. Expected pixels are written as B, G, R, A, the order FromBgra takes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using RadialcolorsEffect;
using Xunit;
using static RadialcolorsEffect.RadialcolorsFx;

namespace Radialcolors.Tests
{
    // Drives the effect through the host's calls, as Paint.NET does.
    public class RadialcolorsFxTests
    {
        /// <summary>
        /// Read from the assembly, the same source PluginSupportInfo.Version uses, so the version
        /// checks hold for whatever version is built.
        /// </summary>
        private static readonly Version version = typeof(RadialcolorsFx).Assembly.GetName().Version;

        private static RadialcolorsFx CreateEffect(string culture)
        {
            // Set on the running thread before construction, because
            // BuildsTheDialogInTheUserLanguage expects Name to be in the chosen language straight
            // away.
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            CICC = CultureInfo.CurrentUICulture.EnglishName; // as the plug-in reads it when it is loaded
            // This 8x6 environment surface is what the Offset underlay's size is checked against;
            // rendering uses the separate 8x8 surfaces in Render.
            return new RadialcolorsFx { EnvironmentParameters = new EffectEnvironmentParameters(new Surface(8, 6)) };
        }

        // Renders 8x8 pixels, levels R 200, G 50, B 10, in two rectangles: rows 0-3, then rows 4-7.
        private static Surface Render(Action<PropertyCollection> settings)
        {
            RadialcolorsFx effect = CreateEffect("en");
            PropertyCollection props = effect.CreatePropertyCollection();
            // Property.Value refuses an object that is not of the property's exact type, so each
            // literal is written in that type. Doubles below are written 1d, 100d and 90d; a plain
            // 1 would throw ArgumentOutOfRangeException.
            props[PropertyNames.LevelR].Value = 200;
            props[PropertyNames.LevelG].Value = 50;
            props[PropertyNames.LevelB].Value = 10;
            settings(props);
            var dst = new Surface(8, 8);
            effect.SetRenderInfo(new PropertyBasedEffectConfigToken(props), new RenderArgs(dst), new RenderArgs(new Surface(8, 8)));
            // One call covers both rectangles (start 0, length 2), so together they fill rows 0-7.
            effect.Render(new[] { new Rectangle(0, 0, 8, 4), new Rectangle(0, 4, 8, 4) }, 0, 2);
            return dst;
        }

        [Fact]
        public void RegistersUnderTextureWithIconAndSupportInfo()
        {
            RadialcolorsFx effect = CreateEffect("en");
            var attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(typeof(RadialcolorsFx), typeof(PluginSupportInfoAttribute));
            var info = (IPluginSupportInfo)Activator.CreateInstance(attribute.PluginSupportInfoProvider);

            Assert.Equal("Radial Colors", effect.Name);
            Assert.Equal("Texture", effect.SubMenuName);
            Assert.Equal(new Size(16, 16), effect.Image.Size);
            Assert.Equal(EffectFlags.Configurable, effect.EffectFlags);
            Assert.Equal("Radial Colors", attribute.DisplayName);
            Assert.Equal("Radial Colors", info.DisplayName);
            Assert.Equal("MelraRio", info.Author);
            // The line break stays in the text; the console host replaces it with a space when
            // printing.
            Assert.Equal("Copyright ©2017 by MelraRio\nAll rights reserved.", info.Copyright);
            Assert.Equal(version, info.Version);
        }

        [Theory]
        [InlineData("en", "Radial Colors", "X factor", "Rays", "Use formulas", "All rights reserved.")]
        [InlineData("fr", "Couleurs concentriques", "Facteur X", "Rayons", "Utilise des formules", "Tous droits réservés.")]
        [InlineData("ru", "Радиальные цвета", "Коэффициент X", "Лучи", "Use formulas", "Все права защищены.")]
        public void BuildsTheDialogInTheUserLanguage(string culture, string title, string xLabel, string rays, string description, string rights)
        {
            RadialcolorsFx effect = CreateEffect(culture);
            PropertyCollection props = effect.CreatePropertyCollection();
            ControlInfo configUI = effect.CreateConfigUI(props);
            PropertyCollection window = effect.CreateWindowProperties();
            var help = (string)window[ControlInfoPropertyNames.WindowHelpContent].Value;

            // The 14 entries are what the console host prints, one line each.
            Assert.Equal(14, props.Count());
            Assert.Equal(title, effect.Name);
            Assert.Equal(title, window[ControlInfoPropertyNames.WindowTitle].Value);
            Assert.Equal(xLabel, configUI.FindControlForPropertyName(PropertyNames.XFact).ControlProperties[ControlInfoPropertyNames.DisplayName]);
            Assert.Equal(rays, configUI.FindControlForPropertyName(PropertyNames.ChoiceG).ValueDisplayNames[ChoiceList.Rays]);
            PropertyControlInfo lines = configUI.FindControlForPropertyName(PropertyNames.Lines);
            // An empty label with a Description is the case where the console host falls back to
            // the Description.
            Assert.Equal(string.Empty, lines.ControlProperties[ControlInfoPropertyNames.DisplayName]);
            Assert.NotEmpty((string)lines.ControlProperties[ControlInfoPropertyNames.Description]);
            Assert.Equal(PropertyControlType.AngleChooser, configUI.FindControlForPropertyName(PropertyNames.Angle).ControlType);
            var underlay = (ImageResource)configUI.FindControlForPropertyName(PropertyNames.Offset).ControlProperties[ControlInfoPropertyNames.StaticImageUnderlay];
            Assert.Equal(new Size(8, 6), underlay.Image.Size);
            Assert.Equal(WindowHelpContentType.PlainText, window[ControlInfoPropertyNames.WindowHelpContentType].Value);
            // The help starts with title, " V", version, a blank line and the description. For
            // "ru" the expected description is the English text.
            Assert.StartsWith(title + " V" + version + "\n\n" + description, help);
            Assert.EndsWith(rights, help);
        }

        [Fact]
        public void RendersEachRectangleFromTheLevelsAndFormulas()
        {
            Surface dst = Render(props => props[PropertyNames.Ratio].Value = 1d);

            // dst[4,4] and dst[4,5] lie in the second rectangle and dst[6,3] in the first, so both
            // rectangles are checked.
            Assert.Equal(ColorBgra.FromBgra(10, 50, 200, 255), dst[4, 4]); // the centre: every curve at 0
            Assert.Equal(ColorBgra.FromBgra(16, 2, 54, 255), dst[6, 3]);
            Assert.Equal(ColorBgra.FromBgra(18, 94, 255, 255), dst[4, 5]); // red clamped to 255
        }

        [Fact]
        public void TwistFormulasMixRadiusAndAngle()
        {
            Surface dst = Render(props =>
            {
                props[PropertyNames.Ratio].Value = 1d;
                props[PropertyNames.ChoiceR].Value = ChoiceList.TwistL;
                props[PropertyNames.ChoiceG].Value = ChoiceList.TwistR;
            });

            Assert.Equal(ColorBgra.FromBgra(18, 70, 117, 255), dst[4, 5]);
        }

        [Theory]
        [InlineData(true, 255)]
        [InlineData(false, 168)]
        public void LinesOffMakesTheLinesTransparent(bool lines, byte alpha)
        {
            Surface dst = Render(props =>
            {
                props[PropertyNames.LinesLev].Value = 100d;
                props[PropertyNames.Lines].Value = lines;
            });

            Assert.Equal(ColorBgra.FromBgra(10, 50, 200, alpha), dst[4, 4]);
        }

        [Fact]
        public void OffsetMovesAndAngleTurnsThePattern()
        {
            Surface dst = Render(props =>
            {
                // The pair is built from doubles, and each part must lie within the vector
                // property's minimum and maximum, or the setter throws.
                props[PropertyNames.Offset].Value = Pair.Create(-2d, -2d);
                props[PropertyNames.Angle].Value = 90d;
            });

            // With this offset the test expects the centre at (2,2) instead of (4,4).
            Assert.Equal(ColorBgra.FromBgra(19, 99, 255, 255), dst[2, 2]); // the centre, every curve at 1
        }
    }
}
