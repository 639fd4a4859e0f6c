/*
 * String helper that marks button captions for WPF access keys.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Linq;
using System.Windows;

namespace Sharp.Ui
{
    static class Util
    {
        /// <summary>
        /// "_Sim" is returned unchanged, while "Não" becomes "_Não".
        /// </summary>
        internal static string TryAddKeyboardAccellerator(this string input)
        {
            if (input.Contains("_"))
                return input;
            else
                return "_" + input;
        }
    }
}
