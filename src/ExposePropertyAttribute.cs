/*
 * Declares marker types: an attribute for properties, a PropertyAttribute for fields, and empty
 * abstract bases for MonoBehaviour and ScriptableObject subclasses.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class ExposedAttribute : PropertyAttribute
{
}

public abstract class ExposedBehaviour : MonoBehaviour
{
}

public abstract class ExposedScriptableObject : ScriptableObject
{
}
