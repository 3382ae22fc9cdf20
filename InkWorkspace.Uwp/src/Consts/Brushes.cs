/*
 * Keys of the theme dictionaries whose accent brushes UpdateAccentColors rewrites.
 */
using System.Collections.Generic;

namespace InkWorkspace.Uwp.Consts
{
    public class Brushes
    {
        public readonly static List<string> Dictionaries = new List<string>() { "Default", "Light" };
    }
}
