/*
 * Builds WPF edit forms at run time by adding a Label and then an editor for each property to a
 * panel, with the editor bound two-way to that property on its object. The EditorBuilder
 * constructor finds the properties by reflection and [DisplayName], while AutoForm takes a ready
 * list of ItemUiEdit; both clear the panel first and then go through AddEditor. AddEditor picks a
 * ComboBox or a TextBox from the property's attributes. Every binding sets NotifyOnSourceUpdated,
 * so an optional callback runs on SourceUpdated once a value has reached the object. AutoForm uses
 * that callback to refresh a list.
 */
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Sharp.Infra.View
{
    /// <summary>
    /// Fills a panel with a label and an editor for each public writable property of an object
    /// that has a [DisplayName].
    /// </summary>
    public class EditorBuilder
    {
        /// <summary>
        /// All the work is done here and the instance keeps no state. Inherited [DisplayName]
        /// attributes count because inherit is true, and no callback is passed to AddEditor.
        /// </summary>
        public EditorBuilder(object objToEdit, Panel panel)
        {
            panel.Children.Clear();
            // Properties with no setter are skipped, whatever attributes they carry.
            foreach (var prop in objToEdit.GetType().GetProperties().Where(p => p.CanWrite))
            {
                var displayName = prop.GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;
                if (displayName != null)
                {
                    AddEditor(panel, displayName.DisplayName, new ObjectPropertyPath(objToEdit, prop.Name), null);
                }
            }
        }

        /// <summary>
        /// A combo box for a property with [EnumOptions], else a text box checked by its [StringLcd].
        /// edited runs after each change written to the object.
        /// </summary>
        internal static void AddEditor(Panel panel, string label, ObjectPropertyPath property, Action edited)
        {
            var lbl = new Label { Content = label };
            // Dock only has an effect in a DockPanel: there, docking each label and then its
            // editor to Top stacks them in the order they are added.
            DockPanel.SetDock(lbl, Dock.Top);
            panel.Children.Add(lbl);

            FrameworkElement editor;
            // A property with both attributes gets a combo box, and its [StringLcd] is then not
            // applied.
            var options = property.Attributes.OfType<EnumOptionsAttribute>().FirstOrDefault();
            if (options != null)
            {
                var cbo = new ComboBox();
                ConfigCombobox(cbo, property, options.Options);
                editor = cbo;
            }
            else
            {
                var txt = new TextBox();
                ConfigTextbox(txt, property, property.Attributes.OfType<StringLcdAttribute>().FirstOrDefault()?.Validator);
                editor = txt;
            }
            DockPanel.SetDock(editor, Dock.Top);
            if (edited != null)
            {
                // SourceUpdated is raised on the editor only because both Config methods set
                // NotifyOnSourceUpdated. It comes after a value is written to the object, so text
                // that fails validation or conversion never triggers edited.
                editor.AddHandler(Binding.SourceUpdatedEvent, new EventHandler<DataTransferEventArgs>((s, e) => edited()));
            }
            panel.Children.Add(editor);
        }

        public static void ConfigTextbox(TextBox textBox, ObjectPropertyPath property, Func<string, bool> validator)
        {
            // The path is the property name, read against property.Object. TextBox.Text bindings
            // update their source on LostFocus by default, so the object changes when the box
            // loses focus, not on each keystroke.
            var binding = new Binding(property.Property) { Source = property.Object, Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true };
            if (validator != null)
            {
                // The rule checks the raw text before conversion. When it returns false, the
                // object keeps its old value and the box is marked invalid.
                binding.ValidationRules.Add(new FuncValidationRule(validator));
            }
            textBox.SetBinding(TextBox.TextProperty, binding);
        }

        public static void ConfigCombobox(ComboBox comboBox, ObjectPropertyPath property, IEnumerable<OptionDTO> options)
        {
            comboBox.ItemsSource = options;
            comboBox.DisplayMemberPath = nameof(OptionDTO.Description);
            comboBox.SelectedValuePath = nameof(OptionDTO.Value);
            // Items are shown by Description, and the Value of the chosen item is written to the
            // property. If the current value matches no item, nothing is selected.
            comboBox.SetBinding(Selector.SelectedValueProperty, new Binding(property.Property) { Source = property.Object, Mode = BindingMode.TwoWay, NotifyOnSourceUpdated = true });
        }

        /// <summary>
        /// Adapts a plain string predicate to WPF's validation pipeline.
        /// </summary>
        private class FuncValidationRule : ValidationRule
        {
            private readonly Func<string, bool> _validator;

            public FuncValidationRule(Func<string, bool> validator)
            {
                _validator = validator;
            }

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                // A value that is not a string reaches the validator as null. The error message is
                // fixed, whatever the validator rejected.
                return _validator(value as string) ? ValidationResult.ValidResult : new ValidationResult(false, "Texto inválido para o display");
            }
        }
    }

    /// <summary>
    /// Builds a form from an explicit list of items instead of from reflection.
    /// </summary>
    public static class AutoForm
    {
        /// <summary>
        /// The editors of the given items; after an edit the list, when given, is redrawn.
        /// </summary>
        public static void LoadControls(Panel panel, ItemUiEdit[] items, ItemsControl list = null)
        {
            panel.Children.Clear();
            foreach (var item in items)
            {
                // A callback is always passed; when list is null, the ?. makes it do nothing.
                // Items.Refresh lets the list show the edited values.
                EditorBuilder.AddEditor(panel, item.Label, item.Property, () => list?.Items.Refresh());
            }
        }
    }
}
