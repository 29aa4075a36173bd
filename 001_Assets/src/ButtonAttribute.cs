/*
 * Field attribute holding a function name, a button label and optional arguments for an editor
 * drawer to read; a field may carry several of them.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public sealed class ButtonAttribute : PropertyAttribute
{
    public string Function { get; private set; }               // ボタン表示先オブジェクトの挙動
    public string Name { get; private set; }                   // ボタンの名前
    public object[] Parameters { get; private set; }
  
    public ButtonAttribute(string function, string name, params object[] parameters)
    {
        Function = function;
        Name = name;
        Parameters = parameters;
    }
}
