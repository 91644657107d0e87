// Stand-in for SimpleJSON's NoAutoJsonParameter attribute: marks a parameter (a callback) that is left out when a call's parameters are written as JSON.
using System;

namespace SimpleJSON
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NoAutoJsonParameterAttribute : Attribute
    {
    }
}
