using System;
using PaintDotNet;

namespace RadialcolorsEffect
{
    // The support info that the host shows for the effect, named by RadialcolorsFx's PluginSupportInfo attribute.
    public sealed class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get { return "MelraRio"; }
        }

        public string Copyright
        {
            get { return RadialcolorsFx.StaticCopyright; }
        }

        public string DisplayName
        {
            get { return RadialcolorsFx.StaticName; }
        }

        public Version Version
        {
            // Taken from the assembly, so it matches the version that the dialog's help text
            // starts with.
            get { return typeof(RadialcolorsFx).Assembly.GetName().Version; }
        }
    }
}
