/*
 * Pairs a label with an ObjectPropertyPath, which is the input AutoForm.LoadControls needs; an
 * IPropertiesEditables type supplies a list of these.
 */
using Sharp.Infra.Common;

namespace Sharp.Infra.ViewModelHelpers
{
    /// <summary>
    /// One labelled editor of a form.
    /// </summary>
    public class ItemUiEdit
    {
        public string Label { get; }
        public ObjectPropertyPath Property { get; }

        public ItemUiEdit(string label, ObjectPropertyPath property)
        {
            Label = label;
            Property = property;
        }
    }

    public interface IPropertiesEditables
    {
        ItemUiEdit[] GetPropertiesEditSettings();
    }
}
