/*
 * Adds a null-or-whitespace test for strings and a way to empty a StringBuilder by removing every
 * character.
 */
using System;
using System.Text;
using UnityEngine;

namespace AssemblyCSharp
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhitespace(this String s)
        {
            return String.IsNullOrEmpty(s) || s.Trim().Length == 0;
        }

        public static void Clear(this StringBuilder sb)
        {
            sb.Remove(0, sb.Length);
        }
    }

}
