/*
 * Static helpers that either rewrite texture pixels in place, mip level by mip level, or return
 * converted copies of pixel arrays. They fill pixels with a colour, encode colours into RGBM with
 * a range of 8 and decode them back, and apply or remove a 2.2 power curve.
 */
using UnityEngine;

public partial class CubemapUtils
{
    public static void ClearPixels(ref Color[] pixels, Color clearColor)
    {
        // Overwrites the caller's array in place.
        for (int i=0; i<pixels.Length; i++)
        {
            pixels[i] = clearColor;
        }
    }

    public static void ClearColor(Texture2D texture, Color clearColor)
    {
        // Covers every mip level but does not call Apply, so the GPU copy changes only when the
        // caller applies.
        for (int i = 0; i < texture.mipmapCount; i++)
        {
            Color[] col = texture.GetPixels(i);
            ClearPixels(ref col, clearColor);
            texture.SetPixels(col, i);
        }
    }

    public static void ToRGBM(Texture2D source)
    {
        for(int i=0;i<source.mipmapCount;i++)
        {
            Color[] prefixed = ToRGBM(source.GetPixels(i));
            source.SetPixels(prefixed, i);
        }
        // Apply(false) uploads without regenerating mipmaps, so each level keeps its own
        // conversion.
        source.Apply(false);
    }

    /// <summary>
    /// Performs a conversion of a LDR texture to RGBM representation.
    /// </summary>
    public static Color[] ToRGBM(Color[] buffer)
    {
        Color[] ret = new Color[buffer.Length];

        for(int i=0; i<buffer.Length; i++)
        {
            // The largest channel sets the multiplier, scaled by the range of 8, and rounding up
            // to a 1/255 step keeps every encoded channel at or below 1. For (2, 1, 0.5), m is
            // 0.25, which rounds to 64/255 ≈ 0.251 and gives about (0.996, 0.498, 0.249, 0.251).
            float m = Mathf.Max(buffer[i].r, Mathf.Max(buffer[i].g, buffer[i].b)) / 8.0f;
            m = Mathf.Ceil(m*255.0f) / 255.0f;

            // A black pixel gives m = 0; the guard avoids dividing by zero and encodes the pixel
            // as all zeros.
            float m2 = m > 0.0f ? 1.0f/(m*8.0f) : 0.0f;

            ret[i].r = buffer[i].r * m2;
            ret[i].g = buffer[i].g * m2;
            ret[i].b = buffer[i].b * m2;
            ret[i].a = m;
        }

        return ret;
    }

    public static void FromRGBM(Texture2D source)
    {
        for (int i = 0; i < source.mipmapCount; i++)
        {
            Color[] prefixed = FromRGBM(source.GetPixels(i));
            source.SetPixels(prefixed, i);
        }
        source.Apply(false);
    }

    /// <summary>
    /// Performs a conversion of a LDR texture, encoded as RGBM, back to full HDR.
    /// </summary>
    public static Color[] FromRGBM(Color[] buffer)
    {
        Color[] ret = new Color[buffer.Length];

        for (int i = 0; i < buffer.Length; i++)
        {
            // Reverses ToRGBM, so the example there decodes as 0.996 × 0.251 × 8 ≈ 2.0; alpha
            // becomes 1.
            ret[i].r = buffer[i].r * buffer[i].a * 8.0f;
            ret[i].g = buffer[i].g * buffer[i].a * 8.0f;
            ret[i].b = buffer[i].b * buffer[i].a * 8.0f;
            ret[i].a = 1.0f;
        }

        return ret;
    }

    private static Color FromRGBM(Color input)
    {
        return new Color(input.r * input.a * 8.0f, input.g * input.a * 8.0f, input.b * input.a * 8.0f, 1.0f);
    }


	public static void Regamma(Cubemap source)
	{
		Regamma(source, 1);
	}

	public static void Degamma(Cubemap source)
	{
		Degamma(source, 1);
	}
		
    public static Color[] Regamma(Color[] buffer)
    {
        Color[] ret = new Color[buffer.Length];

        for (int i = 0; i < buffer.Length; i++)
        {
            // Raises each colour channel to the power 2.2 and leaves alpha unchanged.
            ret[i].r = Mathf.Pow(buffer[i].r, 2.2f);
            ret[i].g = Mathf.Pow(buffer[i].g, 2.2f);
            ret[i].b = Mathf.Pow(buffer[i].b, 2.2f);
            ret[i].a = buffer[i].a;
        }

        return ret;
    }

    public static Color[] Degamma(Color[] buffer)
    {
        Color[] ret = new Color[buffer.Length];

        for (int i = 0; i < buffer.Length; i++)
        {
            // The exponent is about 1/2.2, so this undoes Regamma's curve.
            ret[i].r = Mathf.Pow(buffer[i].r, 0.45454544f);
            ret[i].g = Mathf.Pow(buffer[i].g, 0.45454544f);
            ret[i].b = Mathf.Pow(buffer[i].b, 0.45454544f);
            ret[i].a = buffer[i].a;
        }

        return ret;
    }
}
