/*
 * Three color themes.
 */
namespace IXRARIX.UI.Inspector
{
    public enum ETColorTheme { VATheme, BlueTheme, GrayTheme };
}
