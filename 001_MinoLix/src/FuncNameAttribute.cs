/*
 * Acts as MonoPInvokeCallbackAttribute with the given type, and also keeps that type and a
 * function name string, both exposed read-only.
 */
using UnityEngine;


public class FuncNameAttribute : AOT.MonoPInvokeCallbackAttribute
{
    System.Type m_FuncType;
    string m_FuncName;

    public System.Type FuncType
    {
        get { return m_FuncType; }
    }

    public string FuncName
    {
        get { return m_FuncName; }
    }


    public FuncNameAttribute(System.Type type, string name) : base(type)
    {
        m_FuncType = type;
        m_FuncName = name;
    }
}
