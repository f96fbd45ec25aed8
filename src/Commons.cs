/*
 * Provides shared named colours and maps a colour name to one of them, falling back to white.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Commons  {

    public static Color orange = new Color(1f, 0.3529412f, 0f);
    public static Color red = new Color(1f, 0f, 0f);
    public static Color green = new Color(0.007843138f, 0.8235294f, 0.4862745f, 1);
    public static Color blue = new Color(0.007843138f, 0.5882353f, 0.8235294f, 1);
    public static Color pink = new Color(0.8235294f, 0.007843138f, 0.5647059f, 1);

    /// <summary>
    /// Color is a struct, so the list holds copies of the five field values in the order orange,
    /// red, green, blue, pink.
    /// </summary>
    public static readonly List<Color> colourList = new List<Color>
        {
            orange,
            red,
            green,
            blue,
            pink
        };

    public static Color getColour(string useColour) {
		// Matching is exact and case-sensitive: null, Orange or any unknown name gives white.
		if (String.ReferenceEquals (useColour, null)) {
			return Color.white;
		} else if (useColour == "orange") {
			return orange;
		} else if (useColour == "red") {
			return red;
		} else if (useColour == "green") {
			return green;
		} else if (useColour == "blue") {
			return blue;
		} else if (useColour == "pink") {
			return pink;
		} else {
			return Color.white;
		}
	}
}
