/*
 * Implements a Paint.NET effect whose output depends only on the settings and each pixel's
 * position: rings, rays, checkers or spirals mixed per color channel. OnCreatePropertyCollection
 * declares the settings and OnCreateConfigUI labels them in French, Russian or English according
 * to CICC. OnSetRenderInfo copies the chosen token values into instance fields before any
 * rendering. OnRender then hands each rectangle to RenderRI, which turns every pixel into a
 * distance and an angle from a movable center, and Func maps those two numbers to one color with
 * sine formulas chosen per channel. The fields are written only in OnSetRenderInfo and only read
 * while rendering.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
#region UICode
using RadialcolorsEffect;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using PaintDotNet;
using System.Drawing;
using System.IO;
using System.Data;
using System.Reflection;
using System.Drawing.Imaging;
using PaintDotNet.Effects;
#endregion

namespace RadialcolorsEffect
{
    /// <summary>
    /// Ties the effect to the PluginSupportInfo type, with Radial Colors as the name shown for the
    /// plugin.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Radial Colors")]
    public sealed class RadialcolorsFx : PropertyBasedEffect
    {
        /// <summary>
        /// X factor; multiplies the horizontal distance from the center in RenderRI.
        /// </summary>
        private double vX;
        /// <summary>
        /// Y factor; multiplies the vertical distance from the center in RenderRI.
        /// </summary>
        private double vY;
        /// <summary>
        /// Ratio; Func divides the distance by it, and zero skips the division.
        /// </summary>
        private double vK;
        /// <summary>
        /// Angle in radians; added to every sine argument in Func.
        /// </summary>
        private double vA;
        /// <summary>
        /// Lines limit, 0..100, turned into the band threshold SpirVal in Func.
        /// </summary>
        private double vL;
        /// <summary>
        /// Ray count stored as a double; multiplies the angle in Func.
        /// </summary>
        private double vQ;
        /// <summary>
        /// Red level, 1..255; the base value of red and the center of its formula's swing.
        /// </summary>
        private int vR;
        private int vG;
        private int vB;
        /// <summary>
        /// Red formula as the int of a ChoiceList value, 0..4, matched by the switch cases in Func.
        /// </summary>
        private int vfR;
        private int vfG;
        private int vfB;
        /// <summary>
        /// Center offset, each component -2..2, turned into a center position by RenderRI.
        /// </summary>
        private Pair<double, double> offset;
        /// <summary>
        /// When false, pixels outside a channel's band lose opacity instead of only keeping the
        /// base level.
        /// </summary>
        private bool lines;

        /// <summary>
        /// Compares CICC by exact equality, so any culture name other than French or Russian gets
        /// the English title.
        /// </summary>
        public static string StaticName
        {
            get
            { if (CICC == "French") return "Couleurs concentriques"; else if (CICC == "Russian") return "Радиальные цвета"; else return "Radial Colors"; }
        }

        /// <summary>
        /// Chooses by CurrentUICulture.Name rather than CICC, so only the neutral names fr and ru
        /// match; the ru case and the default return the same sentence.
        /// </summary>
        public static string StaticDescription
        {
            get
            { switch (CultureInfo.CurrentUICulture.Name)
                    {
                        case "fr":  return
        "Utilise des formules trigonométriques (sinus, cosinus) pour mixer en cercle et en rayon les trois canaux de couleurs.";
                        case "ru":  return
        "Use formulas with sinusoid curves to mix in circles and rays the three channels of colors.";
        default: return
        "Use formulas with sinusoid curves to mix in circles and rays the three channels of colors.";
                }
            }
        }

        /// <summary>
        /// Uses the same exact CICC test as StaticName.
        /// </summary>
        public static string StaticCopyright
        {
            get
            { if (CICC == "French") return "Copyright ©2017 par MelraRio\nTous droits réservés."; else if (CICC == "Russian") return "Copyright ©MelraRio, 2017\nВсе права защищены."; else return "Copyright ©2017 by MelraRio\nAll rights reserved.";  }
        }
     
        /// <summary>
        /// Icon from the embedded resource class, passed to the base constructor.
        /// </summary>
        public static Bitmap StaticImage
        {
            get
            {return global::Radialcolors.Resource.Radialcolors;}
        }

        public static string StaticSubMenuName
        {
            get
            {
                return "Texture";
            }
        }

        /// <summary>
        /// EffectFlags.Configurable makes the host show the dialog built by OnCreateConfigUI.
        /// </summary>
        public RadialcolorsFx()
            : base(RadialcolorsFx.StaticName, StaticImage, RadialcolorsFx.StaticSubMenuName,
                  EffectFlags.Configurable)
            {}

        /// <summary>
        /// Keys that tie each property to its control and to the token reads in OnSetRenderInfo;
        /// the same member must be used in all three places.
        /// </summary>
        public enum PropertyNames
        {
            XFact, YFact, NbRays, Angle, Offset, LevelR, LevelG, LevelB,
            ChoiceR, ChoiceG, ChoiceB, LinesLev, Lines, Ratio
        }

        /// <summary>
        /// Declaration order fixes the int each value casts to (Rays 0, Circles 1, Checkers 2,
        /// TwistL 3, TwistR 4), which the numeric switch cases in Func match, so reordering changes
        /// which formula runs.
        /// </summary>
        public enum ChoiceList
        {Rays, Circles, Checkers, TwistL, TwistR }

        /// <summary>
        /// Declares every setting with its default, minimum and maximum; the arithmetic in Func and
        /// RenderRI relies on these bounds.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();


           

            props.Add(new DoubleProperty(PropertyNames.XFact, 2, 0.01, 100));
            props.Add(new DoubleProperty(PropertyNames.YFact, 2, 0.01, 100));
            // Negative counts are allowed; after the multiply in Func they reverse the angular
            // direction of the pattern.
            props.Add(new Int32Property(PropertyNames.NbRays, 5, -500, 500));
            // Degrees; OnSetRenderInfo converts to radians.
            props.Add(new DoubleProperty(PropertyNames.Angle, 0, -180, +180));
            // RenderRI divides by 2 minus each component, so 0,0 puts the center in the middle of
            // the image.
            props.Add(new DoubleVectorProperty(PropertyNames.Offset, Pair.Create(0.0, 0.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(StaticListChoiceProperty.CreateForEnum<ChoiceList>
                (PropertyNames.ChoiceR, ChoiceList.Rays, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<ChoiceList>
                (PropertyNames.ChoiceG, ChoiceList.Circles, false));
            props.Add(StaticListChoiceProperty.CreateForEnum<ChoiceList>
                (PropertyNames.ChoiceB, ChoiceList.Checkers, false));
            // The lower bound 1 keeps (v - 1) in Func non-negative, so a channel's formula value
            // spans 1 to 2v - 1.
            props.Add(new Int32Property(PropertyNames.LevelR, 128, 1, 255));
            props.Add(new Int32Property(PropertyNames.LevelG, 128, 1, 255));
            props.Add(new Int32Property(PropertyNames.LevelB, 128, 1, 255));
            // Zero is accepted and means the distance is not divided.
            props.Add(new DoubleProperty(PropertyNames.Ratio, 100d, -500, 500));  
            // Func maps 0..100 to SpirVal 0.5..1.0.
            props.Add(new DoubleProperty(PropertyNames.LinesLev, 0d, 0, 100));
                       
            props.Add(new BooleanProperty(PropertyNames.Lines, true));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Starts from the default layout and renames controls by CICC; only the French and Russian
        /// branches rename the choice entries, so the English dialog shows the enum names.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            if (CICC == "French")
            {
                // Changements de textes 
                configUI.SetPropertyControlValue(PropertyNames.XFact,
                    ControlInfoPropertyNames.DisplayName, "Facteur X");
                configUI.SetPropertyControlValue(PropertyNames.YFact,
                    ControlInfoPropertyNames.DisplayName, "Facteur Y");
                configUI.SetPropertyControlValue(PropertyNames.NbRays,
                    ControlInfoPropertyNames.DisplayName, "Nombre de rayons");
                configUI.SetPropertyControlValue(PropertyNames.Angle,
                    ControlInfoPropertyNames.DisplayName, "Angle");
                configUI.SetPropertyControlValue(PropertyNames.Offset,
                    ControlInfoPropertyNames.DisplayName, "Décallage du centre X,Y");               
                configUI.SetPropertyControlValue(PropertyNames.ChoiceR,
                    ControlInfoPropertyNames.DisplayName, "Formule pour ROUGE");
               
                PropertyControlInfo PropTypeR =
                    configUI.FindControlForPropertyName(PropertyNames.ChoiceR);
                PropTypeR.SetValueDisplayName(ChoiceList.Rays, "Rayons");
                PropTypeR.SetValueDisplayName(ChoiceList.Circles, "Cercles");
                PropTypeR.SetValueDisplayName(ChoiceList.Checkers, "Damiers");
                PropTypeR.SetValueDisplayName(ChoiceList.TwistL, "Spirale à gauche");
                PropTypeR.SetValueDisplayName(ChoiceList.TwistR, "Spirale à droite");

                configUI.SetPropertyControlValue(PropertyNames.ChoiceG,
                    ControlInfoPropertyNames.DisplayName, "Formule pour VERT");
                
                PropertyControlInfo PropTypeG =
                    configUI.FindControlForPropertyName(PropertyNames.ChoiceG);
                PropTypeG.SetValueDisplayName(ChoiceList.Rays, "Rayons");
                PropTypeG.SetValueDisplayName(ChoiceList.Circles, "Cercles");
                PropTypeG.SetValueDisplayName(ChoiceList.Checkers, "Damiers");
                PropTypeG.SetValueDisplayName(ChoiceList.TwistL, "Spirale à gauche");
                PropTypeG.SetValueDisplayName(ChoiceList.TwistR, "Spirale à droite");

                configUI.SetPropertyControlValue(PropertyNames.ChoiceB,
                    ControlInfoPropertyNames.DisplayName, "Formule pour BLEU");
                
                PropertyControlInfo PropTypeB =
                    configUI.FindControlForPropertyName(PropertyNames.ChoiceB);
                PropTypeB.SetValueDisplayName(ChoiceList.Rays, "Rayons");
                PropTypeB.SetValueDisplayName(ChoiceList.Circles, "Cercles");
                PropTypeB.SetValueDisplayName(ChoiceList.Checkers, "Damiers");
                PropTypeB.SetValueDisplayName(ChoiceList.TwistL, "Spirale à gauche");
                PropTypeB.SetValueDisplayName(ChoiceList.TwistR, "Spirale à droite");

                configUI.SetPropertyControlValue(PropertyNames.LevelR,
                    ControlInfoPropertyNames.DisplayName, "Valeur de ROUGE");
                configUI.SetPropertyControlValue(PropertyNames.LevelG,
                    ControlInfoPropertyNames.DisplayName, "Valeur de VERT");
                configUI.SetPropertyControlValue(PropertyNames.LevelB,
                    ControlInfoPropertyNames.DisplayName, "Valeur de BLEU");
                
                configUI.SetPropertyControlValue(PropertyNames.Lines,
                    ControlInfoPropertyNames.Description, "Lignes d'arrière-plan : ON:normales, OFF:transparentes");
                configUI.SetPropertyControlValue(PropertyNames.Ratio,
                    ControlInfoPropertyNames.DisplayName, "Ratio");
                configUI.SetPropertyControlValue(PropertyNames.LinesLev,
                   ControlInfoPropertyNames.DisplayName, "Niveau limite pour les lignes");
            }
            else if (CICC == "Russian")
            {
                // Changements de textes 
                configUI.SetPropertyControlValue(PropertyNames.XFact,
                    ControlInfoPropertyNames.DisplayName, "Коэффициент X");
                configUI.SetPropertyControlValue(PropertyNames.YFact,
                    ControlInfoPropertyNames.DisplayName, "Коэффициент Y");
                configUI.SetPropertyControlValue(PropertyNames.NbRays,
                    ControlInfoPropertyNames.DisplayName, "Количество лучей");
                configUI.SetPropertyControlValue(PropertyNames.Angle,
                    ControlInfoPropertyNames.DisplayName, "Угол");
                configUI.SetPropertyControlValue(PropertyNames.Offset,
                    ControlInfoPropertyNames.DisplayName, "Смещение центра X,Y");
                configUI.SetPropertyControlValue(PropertyNames.ChoiceR,
                    ControlInfoPropertyNames.DisplayName, "Формула для КРАСНОГО");

                PropertyControlInfo PropTypeR =
                   configUI.FindControlForPropertyName(PropertyNames.ChoiceR);
                PropTypeR.SetValueDisplayName(ChoiceList.Rays, "Лучи");
                PropTypeR.SetValueDisplayName(ChoiceList.Circles, "Круги");
                PropTypeR.SetValueDisplayName(ChoiceList.Checkers, "Шахматная доска");
                PropTypeR.SetValueDisplayName(ChoiceList.TwistL, "Скручивание влево");
                PropTypeR.SetValueDisplayName(ChoiceList.TwistR, "Скручивание вправо");

                configUI.SetPropertyControlValue(PropertyNames.ChoiceG,
                    ControlInfoPropertyNames.DisplayName, "Формула для ЗЕЛЕНОГО");

                PropertyControlInfo PropTypeG =
                    configUI.FindControlForPropertyName(PropertyNames.ChoiceG);
                PropTypeG.SetValueDisplayName(ChoiceList.Rays, "Лучи");
                PropTypeG.SetValueDisplayName(ChoiceList.Circles, "Круги");
                PropTypeG.SetValueDisplayName(ChoiceList.Checkers, "Шахматная доска");
                PropTypeG.SetValueDisplayName(ChoiceList.TwistL, "Скручивание влево");
                PropTypeG.SetValueDisplayName(ChoiceList.TwistR, "Скручивание вправо");

                configUI.SetPropertyControlValue(PropertyNames.ChoiceB,
                    ControlInfoPropertyNames.DisplayName, "Формула для СИНЕГО");

                PropertyControlInfo PropTypeB =
                    configUI.FindControlForPropertyName(PropertyNames.ChoiceB);
                PropTypeB.SetValueDisplayName(ChoiceList.Rays, "Лучи");
                PropTypeB.SetValueDisplayName(ChoiceList.Circles, "Круги");
                PropTypeB.SetValueDisplayName(ChoiceList.Checkers, "Шахматная доска");
                PropTypeB.SetValueDisplayName(ChoiceList.TwistL, "Скручивание влево");
                PropTypeB.SetValueDisplayName(ChoiceList.TwistR, "Скручивание вправо");

                configUI.SetPropertyControlValue(PropertyNames.LevelR,
                    ControlInfoPropertyNames.DisplayName, "Количество КРАСНОГО");
                configUI.SetPropertyControlValue(PropertyNames.LevelG,
                    ControlInfoPropertyNames.DisplayName, "Количество ЗЕЛЕНОГО");
                configUI.SetPropertyControlValue(PropertyNames.LevelB,
                    ControlInfoPropertyNames.DisplayName, "Количество СИНЕГО");

                configUI.SetPropertyControlValue(PropertyNames.Lines,
                    ControlInfoPropertyNames.Description, "Линии фона ВКЛ.: нормальные, ВЫКЛ.: прозрачные");
                configUI.SetPropertyControlValue(PropertyNames.Ratio,
                    ControlInfoPropertyNames.DisplayName, "Пропорции");
                configUI.SetPropertyControlValue(PropertyNames.LinesLev,
                    ControlInfoPropertyNames.DisplayName, "Ограничение для линий");
            }
            else
            {
                // English language modifications Changements en anglais
                configUI.SetPropertyControlValue(PropertyNames.XFact,
                    ControlInfoPropertyNames.DisplayName, "X factor");
                configUI.SetPropertyControlValue(PropertyNames.YFact,
                    ControlInfoPropertyNames.DisplayName, "Y factor");
                configUI.SetPropertyControlValue(PropertyNames.NbRays,
                    ControlInfoPropertyNames.DisplayName, "Quantity of rays");
                configUI.SetPropertyControlValue(PropertyNames.Angle,
                    ControlInfoPropertyNames.DisplayName, "Angle");
                configUI.SetPropertyControlValue(PropertyNames.Offset,
                    ControlInfoPropertyNames.DisplayName, "X,Y Offset of the center");
                configUI.SetPropertyControlValue(PropertyNames.ChoiceR,
                    ControlInfoPropertyNames.DisplayName, "Formula for RED");
                configUI.SetPropertyControlValue(PropertyNames.ChoiceG,
                    ControlInfoPropertyNames.DisplayName, "Formula for GREEN");
                configUI.SetPropertyControlValue(PropertyNames.ChoiceB,
                    ControlInfoPropertyNames.DisplayName, "Formula for BLUE");
                configUI.SetPropertyControlValue(PropertyNames.LevelR,
                    ControlInfoPropertyNames.DisplayName, "Amount of RED");
                configUI.SetPropertyControlValue(PropertyNames.LevelG,
                    ControlInfoPropertyNames.DisplayName, "Amount of GREEN");
                configUI.SetPropertyControlValue(PropertyNames.LevelB,
                    ControlInfoPropertyNames.DisplayName, "Amount of BLUE");
                
                configUI.SetPropertyControlValue(PropertyNames.Lines,
                    ControlInfoPropertyNames.Description, "Lines'background : ON:normal, OFF:transparent");
                configUI.SetPropertyControlValue(PropertyNames.Ratio,
                    ControlInfoPropertyNames.DisplayName, "Ratio");
               configUI.SetPropertyControlValue(PropertyNames.LinesLev,
                    ControlInfoPropertyNames.DisplayName, "Limit level for the lines");
            }

            // The source image becomes the backdrop of the offset picker, so the center can be
            // placed over the picture.
            Surface sur = EnvironmentParameters.SourceSurface;

            Bitmap bit = sur.CreateAliasedBitmap();
            ImageResource img = ImageResource.FromImage(bit);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.StaticImageUnderlay, img);

            // Shows a dial for the degree value instead of a plain slider.
            configUI.SetPropertyControlType(PropertyNames.Angle, PropertyControlType.AngleChooser);
            // Step sizes for the offset sliders and spin boxes, in the same -2..2 units as the
            // property.
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            // To delete non-desired strings control (static lists item headers exclued)  :
            // Pour supprimer des textes non souhaités dans les contrôles (les sauf sous-catégories des listes à choix) :
            configUI.SetPropertyControlValue(PropertyNames.Lines, ControlInfoPropertyNames.DisplayName, System.String.Empty);

            return configUI;
        }

        /// <summary>
        /// Read once when the type is initialized, so the labels follow the UI culture at that
        /// moment; holds an English culture name compared by exact equality.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;

        // This function will be called before any calls to Render[szRoi]() or Render[Scans]().
        // Cette fonction sera appelée avant tout appel à Render[szRoi]() ou Render[Scans]()
        
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken,
                                                                    RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Copies the token into fields so Func and RenderRI read plain values per pixel
            // instead of looking up properties.
            vX = newToken.GetProperty<DoubleProperty>(PropertyNames.XFact).Value;
            vY = newToken.GetProperty<DoubleProperty>(PropertyNames.YFact).Value;      

            vR = newToken.GetProperty<Int32Property>(PropertyNames.LevelR).Value;
            // Degrees to radians: 90 becomes π/2, about 1.571.
            vA = newToken.GetProperty<DoubleProperty>(PropertyNames.Angle).Value * Math.PI / 180;
            vG = newToken.GetProperty<Int32Property>(PropertyNames.LevelG).Value;
            vB = newToken.GetProperty<Int32Property>(PropertyNames.LevelB).Value;

            // Enum to int, matching the numeric cases in Func.
            vfR = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.ChoiceR).Value;
            vfG = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.ChoiceG).Value;
            vfB = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.ChoiceB).Value;
            // Stored as a double so t * vQ in Func stays in floating point.
            vQ = newToken.GetProperty<Int32Property>(PropertyNames.NbRays).Value;

           
            vK = newToken.GetProperty<DoubleProperty>(PropertyNames.Ratio).Value;
            vL = newToken.GetProperty<DoubleProperty>(PropertyNames.LinesLev).Value;
            
            lines = newToken.GetProperty<BooleanProperty>(PropertyNames.Lines).Value;
            offset = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Offset).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Add help button to dialog
            props[ControlInfoPropertyNames.WindowHelpContentType].Value = WindowHelpContentType.PlainText;

            var assembly = Assembly.GetExecutingAssembly();
            var version = assembly.GetName().Version;
           
            var header = " V" + version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision + "\n\n" +
                StaticDescription + "\n";

            props[ControlInfoPropertyNames.WindowTitle].Value = StaticName;
            props[ControlInfoPropertyNames.WindowHelpContent].Value = StaticName + header + "\n" + StaticCopyright;

            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Renders rois[startIndex] through rois[startIndex + length - 1]; RenderRI and Func only
        /// read fields, so calls for different ranges share no writable state.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for(int i = startIndex; i < (startIndex + length); ++i)
            {
                Rectangle rect = rois[i];
                RenderRI(DstArgs.Surface, SrcArgs.Surface, rect);
                
            }
        }
        //Calcul d'un pixel

        ColorBgra Func(double r, double t)
        {
            // Gets the scaled distance r and the angle t in radians (-π..π from Atan2). Each
            // channel starts at its level; the chosen formula gives a value from 1 to 2v - 1,
            // clamped to 255, which replaces the level only where the pixel falls inside the band
            // that formula's flag tests.
            int ValR, ValG, ValB;
           

            // With ratio 100, sin(r) completes one cycle every 2π·100, about 628 units of scaled
            // distance; a negative ratio flips the sign of r.
            if (vK != 0) r = r / vK;
            // Multiplying the angle makes sin repeat that many times around the center: with 5,
            // angT has 5 peaks per turn. Zero makes angT the constant sin(vA).
            t = t * vQ;

            // Base levels, kept wherever a pixel is outside its band.
            int R = vR;
            int G = vG;
            int B = vB;
            int Opacity = 255;

            // vL 0..100 gives SpirVal 0.5..1.0, so the band test below runs for every value in the
            // property's range.
            double SpirVal = vL / 200 + 0.5;
            // vA is added to all four arguments, so the angle also shifts the phase of the rings,
            // not only the rays.
            double angT = Math.Sin(t + vA); // Angle : vA
            double Radius = Math.Sin(r + vA);
            // r + t and r - t turn in opposite angular senses as r grows, giving the two spiral
            // families.
            double Cross1 = Math.Sin(r + t + vA);
            double Cross2 = Math.Sin(r - t + vA);

            // All true when the band test is skipped.
            bool inRays = true, inCircles = true, inTwistL = true, inTwistR = true;

            if (SpirVal > 0)
            {
                inRays = false; inCircles = false; inTwistL = false; inTwistR = false;

                // A pixel is inside when |s| lies outside the span from 1 - SpirVal to SpirVal.
                // With vL 0 (SpirVal 0.5), every |s| except exactly 0.5 passes; with vL 50 (0.75),
                // |s| 0.3 fails while 0.2 or 0.8 passes; with vL 100, nothing passes.
                if (Math.Abs(Radius) > SpirVal | 1 - Math.Abs(Radius) > SpirVal) inCircles = true;
                if (Math.Abs(angT) > SpirVal | 1 - Math.Abs(angT) > SpirVal) inRays = true;
                if (Math.Abs(Cross1) > SpirVal | 1 - Math.Abs(Cross1) > SpirVal) inTwistL = true;
                if (Math.Abs(Cross2) > SpirVal | 1 - Math.Abs(Cross2) > SpirVal) inTwistR = true;
            }

            // Example with vR 128 and angT 0.5: 128 + 127·0.5 = 191.5, cast to 191. ClampToByte
            // acts for levels above 128, e.g. 255 + 254·1 = 509 becomes 255.
            switch (vfR)
            {
                case 0: ValR = Int32Util.ClampToByte((int)(vR + (vR - 1) * angT));
                    // Outside the band with lines off, opacity drops by ValR/3 rounded half up:
                    // ValR 191 removes 64. Red keeps vR either way.
                    if (inRays) R = ValR; else { if (!lines) Opacity = Opacity - (int)(ValR/3d + 0.5); }; break;
                case 1: ValR = Int32Util.ClampToByte((int)(vR + (vR - 1) * Radius));
                    if (inCircles) R = ValR; else { if (!lines) Opacity = Opacity - (int)(ValR / 3d +0.5); }; break;
                // Checkers multiplies the ring and ray sines, so its sign alternates across both;
                // it counts as inside if either band flag is set.
                case 2: ValR = Int32Util.ClampToByte((int)(vR + (vR - 1) * Radius * angT));
                    if (inCircles | inRays) R = ValR; else { if (!lines) Opacity = Opacity - (int)(ValR / 3d +0.5); }; break;
                case 3: ValR = Int32Util.ClampToByte((int)(vR + (vR - 1) * Cross1));
                    if (inTwistL) R = ValR; else { if (!lines) Opacity = Opacity - (int)(ValR / 3d +0.5); }; break;
                case 4: ValR = Int32Util.ClampToByte((int)(vR + (vR - 1) * Cross2));
                    if (inTwistR) R = ValR; else { if (!lines) Opacity = Opacity - (int)(ValR / 3d +0.5); }; break;
            }
            // Same scheme as red with vG; every channel subtracts from the one shared Opacity.
            switch (vfG)
            {
                case 0: ValG = Int32Util.ClampToByte((int)(vG + (vG - 1) * angT));
                    if (inRays) G = ValG; else { if (!lines) Opacity = Opacity - (int)(ValG / 3d +0.5); }; break;
                case 1: ValG = Int32Util.ClampToByte((int)(vG + (vG - 1) * Radius));
                    if (inCircles) G = ValG; else { if (!lines) Opacity = Opacity - (int)(ValG / 3d +0.5); }; break;
                case 2: ValG = Int32Util.ClampToByte((int)(vG + (vG - 1) * Radius * angT));
                    if (inCircles | inRays) G = ValG; else { if (!lines) Opacity = Opacity - (int)(ValG / 3d +0.5); }; break;
                case 3: ValG = Int32Util.ClampToByte((int)(vG + (vG - 1) * Cross1));
                    if (inTwistL) G = ValG; else { if (!lines) Opacity = Opacity - (int)(ValG / 3d +0.5); }; break;
                case 4: ValG = Int32Util.ClampToByte((int)(vG + (vG - 1) * Cross2));
                    if (inTwistR) G = ValG; else { if (!lines) Opacity = Opacity - (int)(ValG / 3d +0.5); }; break;
            }
            // Same scheme for blue with vB.
            switch (vfB)
            {
                case 0: ValB = Int32Util.ClampToByte((int)(vB + (vB - 1) * angT));
                    if (inRays) B = ValB; else { if (!lines) Opacity = Opacity - (int)(ValB / 3d +0.5); }; break;
                case 1: ValB = Int32Util.ClampToByte((int)(vB + (vB - 1) * Radius)); if (inCircles) B = ValB;
                    else { if (!lines) Opacity = Opacity - (int)(ValB / 3d +0.5); }; break;
                case 2: ValB = Int32Util.ClampToByte((int)(vB + (vB - 1) * Radius * angT));
                    if (inCircles | inRays) B = ValB; else { if (!lines) Opacity = Opacity - (int)(ValB / 3d +0.5); }; break;
                case 3: ValB = Int32Util.ClampToByte((int)(vB + (vB - 1) * Cross1));
                    if (inTwistL) B = ValB; else { if (!lines) Opacity = Opacity - (int)(ValB / 3d +0.5); }; break;
                case 4: ValB = Int32Util.ClampToByte((int)(vB + (vB - 1) * Cross2));
                    if (inTwistR) B = ValB; else { if (!lines) Opacity = Opacity - (int)(ValB / 3d +0.5); }; break;
            }
            // Each channel subtracts at most (int)(255/3 + 0.5) = 85, so three channels reach 0 at
            // the lowest; this floor keeps the byte cast in range.
            if (Opacity < 0) Opacity = 0;
          // FromBgra takes blue first; R, G and B stay within 1..255 from the level range and
          // ClampToByte.
          return ColorBgra.FromBgra((byte)(B), (byte)G, (byte)R, (byte)(Opacity));
        }

        /// <summary>
        /// Computes the pattern center from the image size and offset, then feeds Func each pixel's
        /// polar coordinates around it.
        /// </summary>
        void RenderRI(Surface dst, Surface src, Rectangle rect)
        {                  
            // Maps the offset range -2..2 to a divisor range 4..0.
            double OffsetX = 2 - offset.First;
            double OffsetY = 2 - offset.Second;

            // Xc is vX times the center column W / OffsetX, so a below is zero at x = W / (2 -
            // offset.First). With W 400: offset 0 gives 200, offset 1 gives 400 (right edge),
            // offset -2 gives 100.
            double Xc = vX * dst.Width * 1 / OffsetX;
            double Yc = vY * dst.Height * 1 / OffsetY;

            
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                
                {                    
                             // A larger factor makes the distance grow faster along that axis,
                             // packing rings and rays tighter there.
                             double a = vX * x - Xc;
                             double b = vY * y - Yc;                      

                            // Atan2 takes y first; since rows grow downward, the angle increases
                            // clockwise on screen.
                            dst[x, y] = Func(Math.Sqrt(a * a + b * b), Math.Atan2(b, a));
                }
            }
         }
      }
   
}
