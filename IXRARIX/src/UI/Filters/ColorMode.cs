/*
 * Three color modes: default, by name, or by material.
 */
namespace IXRARIX.UI.Filters
{
    public enum ColorMode { Default_Colors, Name_Colors, Material_Colors };
}
