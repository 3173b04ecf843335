/*
 * Shows a modal dialog for editing the X and Y positions of shear flow lines in a property
 * inspector, and returns a new ShearFlowLocations built from the edits. The nested
 * UIShearFlowLocations copies both location lists. For each direction it exposes a count and a
 * keyed dictionary, and it writes inspector edits back into its lists by parsing the index out of
 * the key. Show builds the dialog. When the dialog closes with a true result, Show reads the
 * edited lists back through Result; otherwise it returns the input object unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using IXRARIX.Core.Utility.Reflection;
using IXRARIX.Data;
using IXRARIX.ShapeBuilder.Data.Model;
using IXRARIX.UI.Inspector;

namespace IXRARIX.ShapeBuilder.Controls
{
    /// <summary>
    /// Interaction logic for CustomShearFlowLocations.xaml
    /// </summary>
    public partial class CustomShearFlowLocations : Window
    {
        private class UIShearFlowLocations:UIObject
        {
            private List<double> mYLocations;
            
            private List<double> mXLocations;

            public UIShearFlowLocations(ShearFlowLocations shearflowlocations)
            {
                // ToList creates new lists, so resizing or editing here changes these lists and
                // not the incoming collections.
                mXLocations = shearflowlocations.XLocations.ToList();
                mYLocations = shearflowlocations.YLocations.ToList();
            }

            #region properties
            [IntValueRange(10, 0)]
            [Category("Horizontal Lines")]
            [DisplayName("Count")]
            [Description("The total number of horizontal shear flow lines to create.")]
            public int HorizontalCount
            {
                get=>mYLocations.Count;
                // Resizes the Y list by appending zeros or trimming from the end; see
                // ModifyLocations.
                set=> CountSetter(mYLocations, value);
            }

            [Category("Horizontal Lines")]
            [Units(Core.Units.ETUnit.LENGTH_SMALL_UNIT)]
            [Description("The location of the horizontal shear flow line.")]
            [DisplayName("HorizontalLines")]
            public Dictionary<string, double> HorizontalLines=>NewDictionary(mYLocations, "Y");

            [IntValueRange(10, 0)]
            [Category("Vertical Lines")]
            [DisplayName("Count")]
            [Description("The total number of vertical shear flow lines to create.")]
            public int VerticalCount
            {
                get => mXLocations.Count;
                set => CountSetter(mXLocations, value);
            }

            [Category("Vertical Lines")]
            [Units(Core.Units.ETUnit.LENGTH_SMALL_UNIT)]
            [Description("The location of the vertical shear flow line.")]
            [DisplayName("VerticalLines")]
            public Dictionary<string, double> VerticalLines => NewDictionary(mXLocations, "X");
            #endregion

            /// <summary>
            /// The list is resized only when the count differs, but InvalidateCategories runs on
            /// every set.
            /// </summary>
            private void CountSetter(List<double> list, int value)
            {
                if (list.Count != value)
                {
                    ModifyLocations(list, value);
                }
                InvalidateCategories();
            }

            /// <summary>
            /// Builds a new dictionary on each call, with one-based keys. For example, Y locations
            /// [0.5, 1.2] give {"Y1 =": 0.5, "Y2 =": 1.2}.
            /// </summary>
            private Dictionary<string, double> NewDictionary(List<double> locations, string label)
            {
                Dictionary<string, double> retval = new Dictionary<string, double>();
                for (int i = 0; i < locations.Count; i++)
                {
                    retval.Add(DisplayKey(label, i), locations[i]);
                }
                return retval;
            }

            /// <summary>
            /// Produces the label, the one-based index and " =". For example, label "X" with i = 0
            /// gives "X1 =".
            /// </summary>
            private string DisplayKey(string label, int i)
            {
                //i is zero indexed.
                return label + $"{i + 1} =" ;
            }

            private bool ParseKey(string key, out int i)
            {
                // Drops the one-character label and the trailing " =". For example, "Y12 =" has
                // length 5, so Substring(1, 2) gives "12". The parsed number is one-based.
                int prefix = key.Length - 3;
                return int.TryParse(key.Substring(1,prefix), out i);
            }

            /// <summary>
            /// Updates whichever list matches propertyName, then always passes the call on to the
            /// base class.
            /// </summary>
            public override void SetDynamicValue(string propertyName, string key, object value)
            {
                OperateIf("HorizontalLines", mYLocations);
                OperateIf("VerticalLines", mXLocations);

                base.SetDynamicValue(propertyName, key, value);
                return;

                // Local function
                void OperateIf(string name, List<double> location)
                {
                    if (propertyName == name)
                    {
                        if (ParseKey(key, out int i))
                        {
                            // Converts the one-based key number to a list index, and casts the
                            // inspector value to double.
                            location[i-1] = (double)value;
                        }
                        // This return leaves only the local function; SetDynamicValue still goes
                        // on to the base call.
                        return;
                    }
                }

            }

            /// <summary>
            /// Keeps the leading entries. Growing from 3 to 5 appends two zeros. Shrinking from 5
            /// to 2 removes indices 4, 3 and 2.
            /// </summary>
            private static void ModifyLocations(List<double> toModify, int newCount)
            {
                // always use the first elements.
                if (newCount == 0)
                {
                    toModify.Clear();
                    return;
                }
                if (toModify.Count < newCount)
                {
                    for (int i = toModify.Count; i < newCount; i++)
                    {
                        toModify.Add(0);
                    }
                }
                else
                {
                    for (int i = toModify.Count; i > newCount; i--)
                    {
                        toModify.RemoveAt(i - 1);
                    }
                }
            }

        }

        private UIShearFlowLocations mLocations;

        /// <summary>
        ///     Setups the information.
        /// </summary>
        /// <param name="locations">The shear flow locations.</param>
        /// <returns>The selected Shear Flow Locations.</returns>
        public static ShearFlowLocations Show(ShearFlowLocations locations)
        {
            CustomShearFlowLocations dlg = new CustomShearFlowLocations(locations);
            // ShowDialog returns bool?, so both false and null keep the original locations.
            if (dlg.ShowDialog() != true)
            {
                return locations;
            }
            return dlg.Result();
        }
            
        /// <summary>
        ///     Initializes a new instance of the <see cref="CustomShearFlowLocations" /> class.
        /// </summary>
        /// <param name="shearflowlocations">The shearflowlocations.</param>
        public CustomShearFlowLocations(ShearFlowLocations shearflowlocations)
        {
            // Centres ownership on the application's main window before the XAML controls are
            // created.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            mLocations = new UIShearFlowLocations(shearflowlocations);
            // The inspector edits mLocations directly, so Result sees every change.
            mShearFlowLocationInspector.Inspector = new SingleInspector(mLocations);
        }

        #region methods
        private ShearFlowLocations Result()
        {
            // Passes the X (vertical) values first and the Y (horizontal) values second, each in
            // the order the dictionaries enumerate.
            return new ShearFlowLocations(
                mLocations.VerticalLines.Values,
                mLocations.HorizontalLines.Values);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return this
            // value.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion

    }
}
