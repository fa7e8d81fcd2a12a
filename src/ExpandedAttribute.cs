/*
 * Property attribute holding a ShowHeader flag, false by default.
 */
using UnityEngine;

public class ExpandedAttribute : PropertyAttribute {
  public bool ShowHeader;

  public ExpandedAttribute(bool showHeader = false) {
    ShowHeader = showHeader;
  }
}
