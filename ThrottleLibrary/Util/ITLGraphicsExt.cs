using System.Drawing;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Graphics that draw with a global alpha and a rotation (in degrees, about RotationCenter).
    /// </summary>
    public interface ITLGraphicsExt : ITLGraphics
    {
        byte Transparency { get; set; }
        float Rotation { get; set; }
        Point RotationCenter { get; set; }
        Point RotationCenterOrig { get; set; }
    }
}
