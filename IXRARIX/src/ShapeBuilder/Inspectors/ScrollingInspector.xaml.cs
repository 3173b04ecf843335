/*
 * A UserControl whose Inspector property reads and writes the Inspector of its inner XAML element
 * named Control.
 */
using System.Windows.Controls;
using IXRARIX.UI.Inspector;

namespace IXRARIX.ShapeBuilder.Inspectors
{
    /// <summary>
    /// Interaction logic for ScrollingInspector.xaml
    /// </summary>
    public partial class ScrollingInspector : UserControl
    {
	    public ScrollingInspector()
	    {
		    InitializeComponent();
	    }

	    public Inspector Inspector
	    {
		    get { return Control.Inspector; }
		    set { Control.Inspector = value; }
	    }
    }
}
