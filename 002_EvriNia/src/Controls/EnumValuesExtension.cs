using System;
using System.Linq;
using System.Windows.Markup;

namespace EvriNia.Controls
{
    /// <summary>
    /// The values of an enum for a list in XAML, each once: {ctrl:EnumValues routes:SortedBy}.
    /// </summary>
    public class EnumValuesExtension : MarkupExtension
    {
        public EnumValuesExtension(Type type)
        {
            Type = type;
        }

        public Type Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(Type).Cast<object>().Distinct().ToArray();
        }
    }
}
