using System;
using System.Collections;
using System.Linq;

namespace Sharp.Infra.Common
{
    /// <summary>
    /// A property of an object, with the attributes declared on it.
    /// </summary>
    public class ObjectPropertyPath
    {
        public object Object { get; }
        public string Property { get; }
        public Attribute[] Attributes { get; }

        public ObjectPropertyPath(object obj, string property)
        {
            Object = obj;
            Property = property;
            Attributes = obj.GetType().GetProperty(property).GetCustomAttributes(true).Cast<Attribute>().ToArray();
        }
    }

    public interface IDisplayableMember
    {
        string DisplayMember { get; }
        void RefreshDisplay();
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// The position of item in items, or -1.
        /// </summary>
        public static int Find(this IEnumerable items, object item)
        {
            int i = 0;
            foreach (var it in items)
            {
                if (Equals(it, item))
                    return i;
                i++;
            }
            return -1;
        }
    }
}
