/*
 * Declares an empty attribute, which AssemblyInfo applies to the assembly.
 */
using System;

namespace System.Runtime.CompilerServices
{
    public sealed class SuppressIldasmAttribute : Attribute
    {
        public SuppressIldasmAttribute()
        {
        }
    }
}
