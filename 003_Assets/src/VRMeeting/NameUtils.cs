/*
 * Strips a trailing parenthesised suffix from a name by cutting at its last '('. Null or empty
 * input logs an error and returns an empty string.
 */
using System;
using UnityEngine;

namespace VRMeeting
{
    public static class NameUtils
    {
        public static string RemoveParentheses(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                Debug.LogError("[NameUtils]:: string.IsNullOrEmpty(name)");
                return ""; ;
            }

            int indexOfFirstBracket = name.LastIndexOf('(');
            int indexOfLastBracket = name.LastIndexOf(')');
            // A name with no '(' (-1) or starting with '(' (0) is returned unchanged.
            if (indexOfFirstBracket <= 0)
            {
                return name;
            }

            // For example, "Chair (1)" gives "Chair ", keeping the trailing space.
            return name.Substring(0, indexOfFirstBracket);
        }
    }
}
