/*
 * Holds theme switcher options: an expiration in days, CSS classes, menu or widget display, which
 * theme is the default, whether auto shows, and icon classes and alt text per theme.
 */
namespace Jalsanex.Models;

public sealed class JalsanexThemeSwitcherModel
{
  /// <summary>
  /// Nullable, like the display and default flags, so unset differs from zero or false.
  /// </summary>
  public int? ExpirationDays { get; set; }

  public string WrapperClasses { get; set; }
  public string ItemClasses { get; set; }
  public string SelectedItemClasses { get; set; }

  public bool? ShowAsMenu { get; set; }
  public bool? ShowAsWidget { get; set; }

  public bool? DefaultLightTheme { get; set; }
  public bool? DefaultDarkTheme { get; set; }
  public bool? DefaultAutoTheme { get; set; }

  /// <summary>
  /// Unlike those flags, this defaults to true.
  /// </summary>
  public bool ShowAutoTheme { get; set; } = true;

  public string LightThemeIconClass { get; set; }
  public string DarkThemeIconClass { get; set; }
  public string AutoThemeIconClass { get; set; }

  public string LightThemeAltText { get; set; }
  public string DarkThemeAltText { get; set; }
  public string AutoThemeAltText { get; set; }
}
