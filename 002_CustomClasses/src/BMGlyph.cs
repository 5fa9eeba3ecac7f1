using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class represents a single glyph within a bitmap font.
/// </summary>
[System.Serializable]
public class BMGlyph
{
    public int index;   // Index within the glyphs list
    public int x;       // Pixel coordinates of the glyph on the texture
    public int y;       // Pixel coordinates of the glyph on the texture
    public int width;   // Pixel dimensions of the glyph on the texture
    public int height;  // Pixel dimensions of the glyph on the texture
    public int offsetX; // Drawing offset when rendering the glyph
    public int offsetY; // Drawing offset when rendering the glyph
    public int advance; // How far to advance after drawing this glyph
    public int channel; // Which color channel stores this glyph

    /// <summary>
    /// Kerning information added to this glyph.
    /// </summary>

    public List<int> kerning;

    /// <summary>
    /// Returns the kerning amount stored for the specified previous character.
    /// </summary>

    public int GetKerning (int previousChar)
    {
        // Kerning is a flat list of pairs: previous character, then amount. Character 0 is never
        // looked up and always returns 0.
        if (kerning != null && previousChar != 0)
        {
            for (int i = 0, imax = kerning.Count; i < imax; i += 2)
                if (kerning[i] == previousChar)
                    return kerning[i + 1];
        }
        return 0;
    }

    /// <summary>
    /// Adjusts the kerning of this glyph, setting the amount specified by the amount parameter.
    /// </summary>

    public void SetKerning (int previousChar, int amount)
    {
        // Replaces the amount for a previous character already stored, otherwise appends a new
        // pair, so each character appears once.
        if (kerning == null) kerning = new List<int>();

        for (int i = 0; i < kerning.Count; i += 2)
        {
            if (kerning[i] == previousChar)
            {
                kerning[i + 1] = amount;
                return;
            }
        }

        kerning.Add(previousChar);
        kerning.Add(amount);
    }

    /// <summary>
    /// Trim the glyph by the specified amount on each side.
    /// </summary>

    public void Trim (int xMin, int yMin, int xMax, int yMax)
    {
        // The far edges are taken before trimming, so the right and bottom cuts use the original
        // extent. For example x=2, width=10, xMin=4, xMax=10 gives x=4, width=6 and offsetX raised
        // by 2.
        int x1 = x + width;
        int y1 = y + height;

        if (x < xMin)
        {
            int offset = xMin - x;
            x += offset;
            width -= offset;
            offsetX += offset;
        }

        if (y < yMin)
        {
            int offset = yMin - y;
            y += offset;
            height -= offset;
            offsetY += offset;
        }

        if (x1 > xMax) width -= x1 - xMax;
        if (y1 > yMax) height -= y1 - yMax;
    }
}
