using System;
using System.ComponentModel;
using System.Linq;

namespace Sharp.Infra.Common
{
    /// <summary>
    /// Offers the values of an enum as options, each described by its [Description] or its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnumOptionsAttribute : Attribute
    {
        public OptionDTO[] Options { get; }

        public EnumOptionsAttribute(Type enumType)
        {
            Options = Enum.GetValues(enumType).Cast<object>().Select(v => new OptionDTO
            {
                Value = v,
                Description = (enumType.GetField(v.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false)
                    .FirstOrDefault() as DescriptionAttribute)?.Description ?? v.ToString()
            }).ToArray();
        }
    }

    public class OptionDTO
    {
        public object Value { get; set; }
        public string Description { get; set; }
    }
}
