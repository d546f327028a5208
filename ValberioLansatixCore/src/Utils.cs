namespace Valberio.Lansatix.Core
{
  using System;
  using System.Drawing;
  using System.IO;

  public static class Utils
  {
    public static string GetRandomUpper(int length = 4)
    {
      // 8 bytes for name, 3 for extension.
      var fileName = Path.GetRandomFileName();

      // convert the first characters to upper case, strip everything else.
      return fileName.Substring(0, Math.Min(fileName.Length, length)).ToUpper();
    }

    /// <summary>
    /// Reduces the saturation of a color. 
    /// </summary>
    /// <param name="color">Color to desaturate.</param>
    /// <param name="saturationFactor">A value between 0 and 1 indicating the desired saturation level after desaturation. 0 results in a grayscale color, 1 leaves the color as is.</param>
    /// <returns>A desaturated color.</returns>
    public static Color DesaturateColor(Color color, double saturationFactor)
    {
      if (saturationFactor < 0d || saturationFactor > 1d)
      {
        throw new ArgumentOutOfRangeException(nameof(saturationFactor), "Saturation factor must be between 0 and 1.");
      }

      double r = color.R / 255.0;
      double g = color.G / 255.0;
      double b = color.B / 255.0;

      var max = Math.Max(r, Math.Max(g, b));
      var min = Math.Min(r, Math.Min(g, b));

      double h = 0;
      double s = 0;
      double l = (max + min) / 2;

      if (max != min)
      {
        double d = max - min;
        s = l > 0.5 ? d / (2d - max - min) : d / (max + min);

        if (max == r)
        {
          h = (g - b) / d + (g < b ? 6 : 0);
        }
        else if (max == g)
        {
          h = (b - r) / d + 2d;
        }
        else if (max == b)
        {
          h = (r - g) / d + 4d;
        }

        h /= 6;
      }

      // Here's where the magic happens for desaturating (adjust the saturation)
      s *= saturationFactor;

      // The following code is a standard conversion from HSL to RGB
      double p = l < 0.5d ? l * (1d + s) : l + s - l * s;
      double q = 2d * l - p;
      r = HueToRgb(q, p, h + 1d/3d);
      g = HueToRgb(q, p, h);
      b = HueToRgb(q, p, h - 1d/3d);

      return Color.FromArgb(color.A, (int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255));
    }

    private static double HueToRgb(double p, double q, double t)
    {
      if (t < 0d) t += 1d;
      if (t > 1d) t -= 1d;
      if (t < 1d / 6d) return p + (q - p) * 6d * t;
      if (t < 1d / 2d) return q;
      if (t < 2d / 3d) return p + (q - p) * (2d / 3d - t) * 6d;
      return p;
    }
  }
}
