/*
 * Holds one bitmap-font glyph's atlas rectangle, offsets and advance, plus kerning stored as flat
 * pairs of previous-character code and adjustment; Trim clips the rectangle to bounds.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// Character descriptor.
/// Note that the structure's variables are the same as in the Angel Code's Bitmap Font specification:
/// http://www.angelcode.com/products/bmfont/doc/export_options.html#bmf_xml
/// </summary>

[Serializable]
public class BMGlyph
{
    /// <summary>
    /// Kerning is the process of adding or subtracting spacing to the space between characters.
    /// If there is no kerning data given as an argument, it will return 0 (no spacing will be added or subtracted).
    /// </summary>
    public int index, x, y, width, height, offsetX, offsetY, advance, channel;
    public List<int> kerning;
	/// <summary>
	/// Scans the pairs for previousChar and returns its amount; a null list, previousChar 0 or no
	/// match give 0. With kerning [65, -2, 86, -1], previousChar 86 returns -1.
	/// </summary>
	public int GetKerning(int previousChar)
	{
		if (kerning != null && previousChar != 0)
		{
			for (int i = 0, imax = kerning.Count; i < imax; i += 2)
				if (kerning[i] == previousChar)
					return kerning[i + 1];
		}
		return 0;
	}

    /// <summary>
    /// Set the kerning amount for the specified character.
    /// </summary>

    public void SetKerning (int previousChar, int amount)
    {
		// Creates the list lazily; an existing pair is overwritten, otherwise a pair is appended,
		// so each previous character appears once.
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
    /// Trim the glyph, accounting for the specified font size.
    /// </summary>

    public void Trim (int xMin, int yMin, int xMax, int yMax)
    {
        // The far edges are taken before the near edges move. With x=2, width=10, xMin=4, xMax=10:
        // x becomes 4, width 8, offsetX +2, then the right edge 12 cuts width to 6.
        int xEnd = x + width;
        int yEnd = y + height;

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

        if (xEnd > xMax) width -= xEnd - xMax;
        if (yEnd > yMax) height -= yEnd - yMax;
    }
}
