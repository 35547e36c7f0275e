/*
 * Formats a screen Resolution as width x height, such as 1920x1080.
 */
using UnityEngine;

public static class ExtensionMethods
{
    public static string NiceString(this Resolution r)
    {
        return r.width + "x" + r.height;
    }
}
