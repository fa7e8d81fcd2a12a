using System;

/// <summary>
/// Inspector hint: shows a button that calls the method, always or only in play mode.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ButtonAttribute : Attribute
{
    public enum Mode { Allways, PlayOnly }

    public ButtonAttribute(Mode mode) { }
}
