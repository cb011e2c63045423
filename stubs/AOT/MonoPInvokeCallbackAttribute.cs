// Stand-in for Mono's AOT.MonoPInvokeCallbackAttribute: marks methods native code calls back; nothing reads it here.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
