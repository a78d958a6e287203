// Stand-in for Paint.NET, the host program that loads effect plug-ins: it can't be had here.
// It holds only the members that the Radial Colors plug-in, its example host and its tests call,
// and does their work for real: BGRA surfaces, checked properties, the dialog's settings, rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ColorBgra
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;

        public static ColorBgra FromBgra(byte b, byte g, byte r, byte a)
        {
            return new ColorBgra { B = b, G = g, R = r, A = a };
        }
    }

    public static class Int32Util
    {
        public static byte ClampToByte(int x)
        {
            return (byte)Math.Max(0, Math.Min(255, x));
        }
    }

    public sealed class Pair<T, U>
    {
        public Pair(T first, U second)
        {
            First = first;
            Second = second;
        }

        public T First { get; }

        public U Second { get; }
    }

    public static class Pair
    {
        public static Pair<T, U> Create<T, U>(T first, U second)
        {
            return new Pair<T, U>(first, second);
        }
    }

    // Width x Height pixels, row by row, pinned so that a Bitmap can show them in place.
    public sealed class Surface : IDisposable
    {
        private readonly ColorBgra[] pixels;
        private GCHandle handle;

        public Surface(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new ColorBgra[width * height];
            handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        }

        public int Width { get; }

        public int Height { get; }

        public ColorBgra this[int x, int y]
        {
            // Unlike Paint.NET's Surface, which throws ArgumentOutOfRangeException for a point
            // outside the surface, this stub checks nothing. An x equal to Width in row y reads
            // the first pixel of row y+1, and only an index past the whole array throws, as
            // IndexOutOfRangeException.
            get { return pixels[y * Width + x]; }
            set { pixels[y * Width + x] = value; }
        }

        public Bitmap CreateAliasedBitmap()
        {
            return new Bitmap(Width, Height, Width * 4, PixelFormat.Format32bppArgb, handle.AddrOfPinnedObject());
        }

        public void Dispose()
        {
            if (handle.IsAllocated)
            {
                handle.Free();
            }
        }
    }

    public class RenderArgs
    {
        public RenderArgs(Surface surface)
        {
            Surface = surface;
        }

        public Surface Surface { get; }
    }

    public sealed class ImageResource
    {
        private ImageResource(Image image)
        {
            Image = image;
        }

        public Image Image { get; }

        public static ImageResource FromImage(Image image)
        {
            return new ImageResource(image);
        }
    }

    public interface IPluginSupportInfo
    {
        string Author { get; }
        string Copyright { get; }
        string DisplayName { get; }
        Version Version { get; }
    }

    // Names the class that a host creates to show a plug-in's support info.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginSupportInfoAttribute : Attribute
    {
        public PluginSupportInfoAttribute(Type pluginSupportInfoProvider)
        {
            PluginSupportInfoProvider = pluginSupportInfoProvider;
        }

        public Type PluginSupportInfoProvider { get; }

        public string DisplayName { get; set; }
    }
}

namespace PaintDotNet.PropertySystem
{
    // A named setting with its default; it refuses a value that it does not take.
    public abstract class Property
    {
        private object value;

        protected Property(object name, object defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
            value = defaultValue;
        }

        public object Name { get; }

        public object DefaultValue { get; }

        public object Value
        {
            get { return value; }
            set
            {
                if (!Takes(value))
                {
                    throw new ArgumentOutOfRangeException(Name.ToString(), value, Name + " does not take this value.");
                }
                this.value = value;
            }
        }

        protected abstract bool Takes(object value);
    }

    public class Property<T> : Property
    {
        public Property(object name, T defaultValue)
            : base(name, defaultValue)
        {
        }

        public new T Value
        {
            get { return (T)base.Value; }
            set { base.Value = value; }
        }

        protected override bool Takes(object value)
        {
            return value is T;
        }
    }

    public abstract class ScalarProperty<T> : Property<T> where T : IComparable<T>
    {
        protected ScalarProperty(object name, T defaultValue, T minValue, T maxValue)
            : base(name, defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }

        public T MaxValue { get; }

        protected override bool Takes(object value)
        {
            return value is T && ((T)value).CompareTo(MinValue) >= 0 && ((T)value).CompareTo(MaxValue) <= 0;
        }
    }

    public sealed class DoubleProperty : ScalarProperty<double>
    {
        public DoubleProperty(object name, double defaultValue, double minValue, double maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class Int32Property : ScalarProperty<int>
    {
        public Int32Property(object name, int defaultValue, int minValue, int maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class BooleanProperty : Property<bool>
    {
        public BooleanProperty(object name, bool defaultValue)
            : base(name, defaultValue)
        {
        }
    }

    public sealed class DoubleVectorProperty : Property<Pair<double, double>>
    {
        public DoubleVectorProperty(object name, Pair<double, double> defaultValue, Pair<double, double> minValue, Pair<double, double> maxValue)
            : base(name, defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public Pair<double, double> MinValue { get; }

        public Pair<double, double> MaxValue { get; }

        protected override bool Takes(object value)
        {
            var v = value as Pair<double, double>;
            return v != null && v.First >= MinValue.First && v.First <= MaxValue.First
                && v.Second >= MinValue.Second && v.Second <= MaxValue.Second;
        }
    }

    public sealed class StaticListChoiceProperty : Property<object>
    {
        private StaticListChoiceProperty(object name, object[] valueChoices, object defaultValue)
            : base(name, defaultValue)
        {
            ValueChoices = valueChoices;
        }

        public object[] ValueChoices { get; }

        // The values keep the enum's order: the plug-in asks for no sorting.
        public static StaticListChoiceProperty CreateForEnum<TEnum>(object name, TEnum defaultValue, bool sortValuesByDisplayName)
            where TEnum : struct
        {
            // This stub ignores sortValuesByDisplayName and always keeps the enum's declared
            // order, whereas Paint.NET sorts the choices by display name when the argument is
            // true.
            return new StaticListChoiceProperty(name, Enum.GetValues(typeof(TEnum)).Cast<object>().ToArray(), defaultValue);
        }

        protected override bool Takes(object value)
        {
            return Array.IndexOf(ValueChoices, value) >= 0;
        }
    }

    public sealed class PropertyCollection : IEnumerable<Property>
    {
        private readonly List<Property> properties;

        public PropertyCollection(IEnumerable<Property> properties)
        {
            this.properties = properties.ToList();
        }

        public Property this[object name]
        {
            get { return properties.Single(p => p.Name.Equals(name)); }
        }

        public IEnumerator<Property> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace PaintDotNet.IndirectUI
{
    public enum ControlInfoPropertyNames
    {
        DisplayName, Description, StaticImageUnderlay,
        SliderSmallChangeX, SliderLargeChangeX, UpDownIncrementX,
        SliderSmallChangeY, SliderLargeChangeY, UpDownIncrementY,
        WindowTitle, WindowHelpContentType, WindowHelpContent
    }

    public enum PropertyControlType
    {
        AngleChooser
    }

    public enum WindowHelpContentType
    {
        None, PlainText
    }

    // What the dialog shows for one property, as the effect set it.
    public sealed class PropertyControlInfo
    {
        public PropertyControlInfo(Property property)
        {
            ControlProperties = new Dictionary<ControlInfoPropertyNames, object>();
            ValueDisplayNames = new Dictionary<object, string>();
            ControlProperties[ControlInfoPropertyNames.DisplayName] = property.Name.ToString();
            var list = property as StaticListChoiceProperty;
            if (list != null)
            {
                foreach (object choice in list.ValueChoices)
                {
                    ValueDisplayNames[choice] = choice.ToString();
                }
            }
        }

        public PropertyControlType? ControlType { get; set; }

        public Dictionary<ControlInfoPropertyNames, object> ControlProperties { get; }

        public Dictionary<object, string> ValueDisplayNames { get; }

        public void SetValueDisplayName(object value, string displayName)
        {
            ValueDisplayNames[value] = displayName;
        }
    }

    public sealed class ControlInfo
    {
        private readonly Dictionary<object, PropertyControlInfo> controls = new Dictionary<object, PropertyControlInfo>();

        public ControlInfo(IEnumerable<Property> properties)
        {
            foreach (Property property in properties)
            {
                controls[property.Name] = new PropertyControlInfo(property);
            }
        }

        public PropertyControlInfo FindControlForPropertyName(object propertyName)
        {
            return controls[propertyName];
        }

        public void SetPropertyControlValue(object propertyName, ControlInfoPropertyNames controlPropertyName, object value)
        {
            FindControlForPropertyName(propertyName).ControlProperties[controlPropertyName] = value;
        }

        public void SetPropertyControlType(object propertyName, PropertyControlType controlType)
        {
            FindControlForPropertyName(propertyName).ControlType = controlType;
        }
    }
}

namespace PaintDotNet.Effects
{
    [Flags]
    public enum EffectFlags
    {
        None = 0,
        Configurable = 1
    }

    public sealed class EffectEnvironmentParameters
    {
        public EffectEnvironmentParameters(Surface sourceSurface)
        {
            SourceSurface = sourceSurface;
        }

        public Surface SourceSurface { get; }
    }

    public sealed class PropertyBasedEffectConfigToken
    {
        private readonly PropertyCollection properties;

        public PropertyBasedEffectConfigToken(PropertyCollection properties)
        {
            this.properties = properties;
        }

        public T GetProperty<T>(object propertyName) where T : Property
        {
            return (T)properties[propertyName];
        }
    }

    // An effect as a host drives it: each public call runs the effect's own override.
    public abstract class PropertyBasedEffect
    {
        protected PropertyBasedEffect(string name, Image image, string subMenuName, EffectFlags flags)
        {
            Name = name;
            Image = image;
            SubMenuName = subMenuName;
            EffectFlags = flags;
        }

        public string Name { get; }

        public Image Image { get; }

        public string SubMenuName { get; }

        public EffectFlags EffectFlags { get; }

        public EffectEnvironmentParameters EnvironmentParameters { get; set; }

        protected RenderArgs DstArgs { get; private set; }

        protected RenderArgs SrcArgs { get; private set; }

        public static ControlInfo CreateDefaultConfigUI(IEnumerable<Property> props)
        {
            return new ControlInfo(props);
        }

        public PropertyCollection CreatePropertyCollection()
        {
            return OnCreatePropertyCollection();
        }

        public ControlInfo CreateConfigUI(PropertyCollection props)
        {
            return OnCreateConfigUI(props);
        }

        public PropertyCollection CreateWindowProperties()
        {
            var props = new PropertyCollection(new Property[]
            {
                new Property<string>(ControlInfoPropertyNames.WindowTitle, Name),
                StaticListChoiceProperty.CreateForEnum(ControlInfoPropertyNames.WindowHelpContentType, WindowHelpContentType.None, false),
                new Property<string>(ControlInfoPropertyNames.WindowHelpContent, string.Empty)
            });
            OnCustomizeConfigUIWindowProperties(props);
            return props;
        }

        public void SetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            DstArgs = dstArgs;
            SrcArgs = srcArgs;
            OnSetRenderInfo(token, dstArgs, srcArgs);
        }

        public void Render(Rectangle[] rois, int startIndex, int length)
        {
            OnRender(rois, startIndex, length);
        }

        protected abstract PropertyCollection OnCreatePropertyCollection();

        protected abstract ControlInfo OnCreateConfigUI(PropertyCollection props);

        protected virtual void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
        }

        protected virtual void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
        }

        protected abstract void OnRender(Rectangle[] rois, int startIndex, int length);
    }
}
