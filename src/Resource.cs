using System.Drawing;

namespace Radialcolors
{
    // The effect's icon, embedded in the assembly (Radialcolors.png, a blank placeholder until its art is added).
    internal static class Resource
    {
        internal static Bitmap Radialcolors
        {
            // Each read loads a new Bitmap from the resource named Radialcolors.Radialcolors.png.
            get { return new Bitmap(typeof(Resource), "Radialcolors.png"); }
        }
    }
}
