using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// A touch as the native pattern detector (VolumiquePatternDetector) reads it: the position in
/// screen pixels, then the touch's ID (the fingerId, pointer-sized).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct VTouch
{
    public Vector2 position;

    public IntPtr ID;
}

/// <summary>
/// A pattern as the native pattern detector (VolumiquePatternDetector) writes it: its position in
/// screen pixels, its direction, then the user data it was registered with (pointer-sized).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct VPattern
{
    public Vector2 position;

    public Vector2 direction;

    public IntPtr userData;
}
