/*
 * Shows an Inspector as a two-column grid of names and editors. Setting Inspector moves the event
 * handlers to the new inspector and rebuilds. Rebuild asks Inspector.Categories for the rows, adds
 * a bold header spanning both columns for each category, then a name-and-editor row for each
 * property. Every editor registers a closure in mUpdaters. Update runs them all with mUpdating
 * set, so the editors' change handlers do not write the values back. Edits go to
 * IXRARIXPropertyInfo.SetValue. A Refreshed event rebuilds at once, while CategoriesInvalid queues
 * a rebuild on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRARIX.Data;

namespace IXRARIX.UI.Inspector
{
    /// <summary>
    /// Shows an Inspector as a two-column grid: a heading per category, then one row per property with its name
    /// and an editor fitting its type (check box, drop-down, "..." button for dialogs, text box otherwise).
    /// </summary>
    public class InspectorControl : UserControl
    {
        private Inspector mInspector;
        private readonly Grid mGrid = new Grid();
        /// <summary>
        /// One closure per editor that copies the property's current value into it. It is cleared
        /// together with the grid on every rebuild, so editors from an old layout are never
        /// updated.
        /// </summary>
        private readonly List<Action> mUpdaters = new List<Action>();
        /// <summary>
        /// True only while Update runs. The check box, combo box and text box handlers test it so
        /// that values set by code are not taken as user edits.
        /// </summary>
        private bool mUpdating;

        public InspectorControl()
        {
            // ColumnDefinitions is still empty when NameWidth is read here, so the column starts
            // at the default of 120.
            mGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(NameWidth) });
            mGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Content = mGrid;
        }

        /// <summary>
        /// Width of the name column in pixels.
        /// </summary>
        public double NameWidth
        {
            get { return mGrid.ColumnDefinitions.Count > 0 ? mGrid.ColumnDefinitions[0].Width.Value : 120; }
            // The constructor always adds the column, so index 0 exists.
            set { mGrid.ColumnDefinitions[0].Width = new GridLength(value); }
        }

        public Inspector Inspector
        {
            get { return mInspector; }
            set
            {
                // Unhooking the old inspector stops it from rebuilding this control after it has
                // been replaced.
                if (mInspector != null)
                {
                    mInspector.Refreshed -= OnRefreshed;
                    mInspector.CategoriesInvalid -= OnCategoriesInvalid;
                }
                mInspector = value;
                if (mInspector != null)
                {
                    mInspector.Refreshed += OnRefreshed;
                    mInspector.CategoriesInvalid += OnCategoriesInvalid;
                }
                Rebuild();
            }
        }

        private void OnRefreshed(object sender, EventArgs e) => Rebuild();

        /// <summary>
        /// CategoriesInvalid is raised from SetValue inside an editor's own event handler (through
        /// ObjectsModified). Rebuilding at once would clear the grid under that handler, so the
        /// rebuild is queued to run after it finishes.
        /// </summary>
        private void OnCategoriesInvalid(object sender, EventArgs e) => Dispatcher.BeginInvoke(new Action(Rebuild));

        /// <summary>
        /// Gathers the rows again and lays them out.
        /// </summary>
        private void Rebuild()
        {
            mGrid.Children.Clear();
            mGrid.RowDefinitions.Clear();
            mUpdaters.Clear();
            if (mInspector == null)
                return;
            foreach (var category in mInspector.Categories())
            {
                var header = new TextBlock { Text = category.Key, FontWeight = FontWeights.Bold, Margin = new Thickness(2, 6, 2, 2) };
                AddRow(header, null);
                foreach (var item in category.Value)
                {
                    // An empty description shows no tooltip, and long names are cut with an
                    // ellipsis.
                    var name = new TextBlock { Text = item.DisplayName, ToolTip = string.IsNullOrEmpty(item.Description) ? null : item.Description, Margin = new Thickness(8, 2, 2, 2), TextTrimming = TextTrimming.CharacterEllipsis };
                    AddRow(name, Editor(item));
                }
            }
            // Values are filled in only after every row and updater exists.
            Update();
        }

        private void AddRow(FrameworkElement name, FrameworkElement editor)
        {
            mGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            int row = mGrid.RowDefinitions.Count - 1;
            Grid.SetRow(name, row);
            mGrid.Children.Add(name);
            if (editor == null)
            {
                // A row without an editor, such as a category header, spans both columns.
                Grid.SetColumnSpan(name, 2);
                return;
            }
            editor.Margin = new Thickness(2);
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            mGrid.Children.Add(editor);
        }

        private void Update()
        {
            mUpdating = true;
            foreach (var update in mUpdaters)
                update();
            mUpdating = false;
        }

        private FrameworkElement Editor(IXRARIXPropertyInfo item)
        {
            // The order of the checks decides the editor: dialog, read-only, bool, enum drop-down,
            // string drop-down, then text box. A read-only bool therefore shows as text, not as a
            // check box.
            if (item.IsDialogControl)
            {
                var button = new Button { Content = "...", HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 30 };
                var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };
                button.Click += (s, e) => item.ShowDialog();
                // GetValue is empty when the objects differ, so the text beside the button is then
                // blank.
                mUpdaters.Add(() => text.Text = Convert.ToString(item.GetValue(), CultureInfo.CurrentCulture));
                var panel = new DockPanel();
                panel.Children.Add(button);
                panel.Children.Add(text);
                return panel;
            }
            if (item.IsPropertyReadOnly)
            {
                var text = new TextBlock { TextWrapping = TextWrapping.Wrap };
                mUpdaters.Add(() => text.Text = item.PropertyType == typeof(bool) ? item.DisplayBoolean() : Convert.ToString(item.GetValue(), CultureInfo.CurrentCulture));
                return text;
            }
            if (item.PropertyType == typeof(bool))
            {
                var check = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                // GetRawValue is null when the objects disagree, so the check box then shows no
                // definite state.
                mUpdaters.Add(() => check.IsChecked = item.GetRawValue() as bool?);
                // IsChecked == true turns an undetermined state into false before writing.
                check.Click += (s, e) => { if (!mUpdating) item.SetValue(check.IsChecked == true); };
                return check;
            }
            var enumOptions = item.DropDownOptions;
            if (enumOptions != null && enumOptions.Count > 0)
            {
                var combo = new ComboBox { ItemsSource = enumOptions.Keys.ToList() };
                // Finds the display name whose enum equals the raw value. When nothing matches,
                // including mixed values (null), the default pair's null key clears the selection.
                mUpdaters.Add(() => combo.SelectedItem = enumOptions.FirstOrDefault(p => Equals(p.Value, item.GetRawValue())).Key);
                combo.SelectionChanged += (s, e) =>
                {
                    // Setting SelectedItem in the updater raises SelectionChanged; mUpdating keeps
                    // that from writing back.
                    if (!mUpdating && combo.SelectedItem is string key)
                        item.SetValue(enumOptions[key]);
                };
                return combo;
            }
            var stringOptions = item.StringDropDownOptions;
            if (item.IsStringComboBox || stringOptions != null)
            {
                // A string combo box without options gets an empty list.
                var combo = new ComboBox { ItemsSource = stringOptions ?? new List<string>() };
                mUpdaters.Add(() => combo.SelectedItem = item.GetRawValue());
                combo.SelectionChanged += (s, e) =>
                {
                    if (!mUpdating && combo.SelectedItem is string value)
                        item.SetValue(value);
                };
                return combo;
            }
            var box = new TextBox();
            mUpdaters.Add(() => box.Text = Convert.ToString(item.GetValue(), CultureInfo.CurrentCulture));
            // Enter commits the text, and Escape restores the shown values by rerunning every
            // updater.
            box.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    Commit(item, box);
                    if (UIObject.TreatEnterAsTab.BoolValue)
                        box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                else if (e.Key == Key.Escape)
                    Update();
            };
            // Losing focus also commits, so clicking elsewhere saves the typed text.
            box.LostKeyboardFocus += (s, e) => Commit(item, box);
            return box;
        }

        /// <summary>
        /// Turns the typed text into the property's type and writes it; text that does not read is refused with a
        /// message and the shown value is restored.
        /// </summary>
        private void Commit(IXRARIXPropertyInfo item, TextBox box)
        {
            // Text equal to the value already shown writes nothing. This covers losing focus
            // without an edit and Update setting the text.
            if (mUpdating || box.Text == Convert.ToString(item.GetValue(), CultureInfo.CurrentCulture))
                return;
            string error = null;
            object value = null;
            Type type = item.PropertyType;
            if (type == typeof(double) || type == typeof(float))
            {
                // Doubles and floats are parsed by item.Parse, which handles units and ranges; a
                // float is then narrowed.
                double number = item.Parse(box.Text, out error);
                value = type == typeof(float) ? (object)(float)number : number;
            }
            else if (type == typeof(int))
            {
                // Current-culture integer parse then range check. For example, IntRange 1–10 with
                // "12" gives "Name must be from 1 to 10."
                if (!int.TryParse(box.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int whole))
                    error = "'" + box.Text + "' is not a whole number.";
                else if (item.IntRange != null && !item.IntRange.Contains(whole))
                    error = item.DisplayName + " must be from " + item.IntRange.Minimum + " to " + item.IntRange.Maximum + ".";
                // Assigned even when parsing failed, but the error check below keeps that value
                // from being written.
                value = whole;
            }
            else if (type == typeof(string))
            {
                value = box.Text;
            }
            else
            {
                try
                {
                    // Any other type goes through Convert.ChangeType. Only format, cast and
                    // overflow exceptions become messages; any other exception propagates.
                    value = Convert.ChangeType(box.Text, type, CultureInfo.CurrentCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    error = "'" + box.Text + "' is not a valid " + item.DisplayName + ".";
                }
            }
            if (error != null)
            {
                // The warning is owned by this control's window, and Update then puts back the
                // previous text.
                MessageBox.Show(Window.GetWindow(this), error, item.DisplayName, MessageBoxButton.OK, MessageBoxImage.Warning);
                Update();
                return;
            }
            // Writes to every inspected object; through ObjectsModified this queues a rebuild.
            item.SetValue(value);
        }
    }
}
