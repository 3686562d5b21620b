/*
 * Attribute taking a type; its constructor ignores the argument and stores nothing.
 */
using UnityEngine;
using System;


public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute(System.Type type)
    {
    }
}
