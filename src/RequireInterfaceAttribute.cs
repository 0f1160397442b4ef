using System;
using UnityEngine;

/// <summary>
/// The attribute itself only records the type.
/// </summary>
public class RequireInterfaceAttribute : PropertyAttribute
{
    /// <summary>
    /// The type of the required interface
    /// </summary>
   public Type requiredType { get; private set; }
 
    /// <summary>
    /// Require this field to be of a certain type.
    /// Supports Interfaces
    /// 
    /// Example uses
    /// 
    /// [RequireInterface(typeof(IInterface))] GameObject obj;
    /// [RequireInterface(typeof(IInterface))] Component obj;
    /// [RequireInterface(typeof(IInterface))] Texture2D, etc…
    /// </summary>
    public RequireInterfaceAttribute(Type type) {
        requiredType = type;
    }
}
