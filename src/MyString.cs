/*
 * Extension form of String.IsNullOrEmpty that also works on a null reference.
 */
using System;
using UnityEngine;

public static class MyString
{
    public static bool IsNullOrEmpty(this string s)
    {
        return String.IsNullOrEmpty(s);
    }
}
