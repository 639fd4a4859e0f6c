using System;
using System.Linq;

namespace Sharp.Infra.Common
{
    /// <summary>
    /// Marks a text shown on the CPU's display: at most length characters, each printable ASCII.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StringLcdAttribute : Attribute
    {
        public Func<string, bool> Validator { get; }

        public StringLcdAttribute(int length)
        {
            Validator = text => text != null && text.Length <= length && text.All(c => c >= ' ' && c <= '~');
        }
    }
}
