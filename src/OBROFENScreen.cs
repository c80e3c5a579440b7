/*
 * Static shortcuts to Unity's current screen width and height in pixels.
 */
using UnityEngine;

public class OBROFENScreen
{
    public OBROFENScreen() {}

    public static int width { get { return Screen.width; } }
    public static int height { get { return Screen.height; } }
}
