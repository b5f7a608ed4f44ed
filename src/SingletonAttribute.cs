using System;

/// <summary>
/// Tells SingletonBehaviour whether Instance may create the object when the scene has none, and
/// whether the object outlives scene loads.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class SingletonAttribute : Attribute
{
    public bool CreateInstance { get; set; }
    public bool DontDestroyOnLoad { get; set; }
}
