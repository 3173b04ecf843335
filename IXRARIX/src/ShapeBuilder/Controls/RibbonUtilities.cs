/*
 * Builds the ribbon's buttons in code from fixed command tables. SetupRibbonGroups walks each
 * tab's groups. Buttons already present under a name listed in smNamedButtons get their command
 * wired in place by Assign or AssignSplit. A group whose name is a key of smGroups gets one new
 * RibbonButton per command, appended in table order. The application menu gets one item per
 * smApplicationMenu entry plus a recent-files pane. Every image goes through Icon, which falls
 * back to the shared one-pixel Blank. Nothing records that setup has run, so a second call on the
 * same ribbon appends the generated buttons and menu items again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IXRARIX.UI.Utilities;

namespace IXRARIX.ShapeBuilder.Controls
{
	/// <summary>
	/// Fills the ribbon's groups and application menu with the buttons of the UICommands.
	/// </summary>
	public static class RibbonUtilities
	{
		/// <summary>
		/// Keys are the Names of RibbonGroups. A group whose name is not a key here keeps only the
		/// items it already has. Array order is the order in which the generated buttons appear in
		/// the group.
		/// </summary>
		private static readonly Dictionary<string, FullCommand[]> smGroups = new Dictionary<string, FullCommand[]>
		{
			{ "mView", new[] { UICommands.ZoomToFit, UICommands.ZoomIn, UICommands.ZoomOut } },
			{ "mEdit", new[] { UICommands.Copy, UICommands.Paste, UICommands.Delete, UICommands.SelectAll, UICommands.InvertSelection, UICommands.SelectNone, UICommands.SelectNext } },
			{ "mAnnotation", new[] { UICommands.AddTextAnnotation, UICommands.GenerateDimensions } },
			{ "mReports", new[] { UICommands.ReportBasicProject, UICommands.ReportFullProject, UICommands.Print, UICommands.PrintPreview, UICommands.PageSetup } },
			{ "mTools", new[] { UICommands.ChangeUnits, UICommands.IncreasePrecision, UICommands.Preferences, UICommands.LaunchScriptPropmt, UICommands.OpenCustomData } },
			{ "mIXRARIX", new[] { UICommands.Help, UICommands.ViewTraining, UICommands.FAQ, UICommands.TechnicalSupport, UICommands.SoftwareLicense, UICommands.AboutSB } },
			{ "mOperations", new[] { UICommands.ToggleHole, UICommands.ToggleLock, UICommands.Mirror, UICommands.Flip, UICommands.Merge, UICommands.Intersect, UICommands.Subtract, UICommands.Split, UICommands.ZeroCentroid, UICommands.GenerateArray, UICommands.GeneratePolarArray, UICommands.ExplodeArray, UICommands.RotateShape, UICommands.RotateAboutPoint, UICommands.RotateToHorizontal, UICommands.RotateToVertical } },
			{ "mShearFlowLocations", new[] { UICommands.ShearFlowLocations } },
			{ "mSnap", new[] { UICommands.SnapLeftRight, UICommands.SnapTopBottom } },
			{ "mAlign", new[] { UICommands.AlignTop, UICommands.AlignBottom, UICommands.AlignLeft, UICommands.AlignRight, UICommands.AlignVertical, UICommands.AlignHorizontal, UICommands.SpaceEvenlyHorizontal, UICommands.SpaceEvenlyVertical } },
			{ "mMove", new[] { UICommands.MoveUp, UICommands.MoveDown, UICommands.MoveLeft, UICommands.MoveRight, UICommands.MoveUpLarge, UICommands.MoveDownLarge, UICommands.MoveLeftLarge, UICommands.MoveRightLarge } },
		};

		/// <summary>
		/// These items are appended to the application menu in this order, after any items it
		/// already holds.
		/// </summary>
		private static readonly FullCommand[] smApplicationMenu =
		{
			UICommands.NewGeneral, UICommands.OpenProject, UICommands.OpenExample, UICommands.SaveProject, UICommands.SaveProjectAs,
			UICommands.ImportDXFDWG, UICommands.ImportIGES, UICommands.ImportSTEP, UICommands.ImportBREP, UICommands.ImportCSFDB, UICommands.ImportTextOutline, UICommands.ImportSCL,
			UICommands.ExportDatabase, UICommands.ExportDXFDWG, UICommands.ExportResultsText, UICommands.ExitApplication
		};

		/// <summary>
		/// Keys are the Names of buttons that already sit in the groups; these buttons are wired in
		/// place rather than created. A key that matches no button is never used.
		/// </summary>
		private static readonly Dictionary<string, FullCommand> smNamedButtons = new Dictionary<string, FullCommand>
		{
			{ "mUndoButton", UICommands.Undo },
			{ "mRedoButton", UICommands.Redo },
			{ "mDrawNothing", UICommands.DrawNothing },
			{ "mDrawAreas", UICommands.DrawAreas },
			{ "mAddDimensionVertical", UICommands.AddDimensionVertical },
			{ "mAddDimensionHorizontal", UICommands.AddDimensionHorizontal },
			{ "mAddDimensionParallel", UICommands.AddDimensionParallel },
			{ "mAddImensionAngular", UICommands.AddDimensionAngular },
		};

		public static void SetupRibbonGroups(System.Windows.Controls.Ribbon.Ribbon ribbon)
		{
			foreach (var tab in ribbon.Items.OfType<RibbonTab>())
			{
				foreach (var group in tab.Items.OfType<RibbonGroup>())
				{
					// Only buttons that are direct items of a group are found here; a named button
					// nested inside another control of the group is not reached.
					foreach (var button in group.Items.OfType<ButtonBase>())
					{
						if (button.Name != null && smNamedButtons.TryGetValue(button.Name, out FullCommand named))
							Assign(button, named);
					}
					foreach (var split in group.Items.OfType<RibbonSplitButton>())
					{
						if (split.Name != null && smNamedButtons.TryGetValue(split.Name, out FullCommand named))
							AssignSplit(split, named);
					}
					// Generated buttons go after the group's existing items, so buttons that were
					// already present stay first.
					if (group.Name != null && smGroups.TryGetValue(group.Name, out FullCommand[] commands))
					{
						foreach (var command in commands)
						{
							var button = new RibbonButton();
							Assign(button, command);
							group.Items.Add(button);
						}
					}
					// The unit combo comes last in mTools, after its generated buttons. Its
					// bindings have no source, so they resolve against the inherited DataContext.
					if (group.Name == "mTools")
						group.Items.Add(UnitStyleCombo());
				}
			}
			if (ribbon.ApplicationMenu is RibbonApplicationMenu menu)
			{
				foreach (var command in smApplicationMenu)
				{
					// Menu items take their Header from the command's Text and their image from
					// the command's SmallImage.
					var item = new RibbonApplicationMenuItem { Command = command, Header = command.Text, ToolTipTitle = command.ToolTipTitle, ToolTipDescription = command.ToolTipDescription, ImageSource = Icon(command.SmallImage) };
					menu.Items.Add(item);
				}
				menu.AuxiliaryPaneContent = RecentFiles();
			}
		}

		/// <summary>
		/// Every button gets the command, so whether it is enabled follows the window's CanExecute
		/// handlers. Labels, tool tips and images are copied only for RibbonButton and
		/// RibbonRadioButton; a radio button keeps its own label, and any other ButtonBase keeps
		/// all of its own content.
		/// </summary>
		private static void Assign(ButtonBase button, FullCommand command)
		{
			button.Command = command;
			switch (button)
			{
				case RibbonButton b:
					b.Label = command.Text;
					b.ToolTipTitle = command.ToolTipTitle;
					b.ToolTipDescription = command.ToolTipDescription;
					b.LargeImageSource = Icon(command.SmallImage);
					b.SmallImageSource = Icon(command.Image);
					break;
				case RibbonRadioButton r:
					r.ToolTipTitle = command.ToolTipTitle;
					r.ToolTipDescription = command.ToolTipDescription;
					r.SmallImageSource = Icon(command.Image);
					break;
			}
		}

		/// <summary>
		/// The splitbutton's own command: Undo and Redo split buttons are RibbonMenuButtons, not ButtonBase.
		/// </summary>
		private static void AssignSplit(RibbonSplitButton button, FullCommand command)
		{
			button.Command = command;
			button.ToolTipTitle = command.ToolTipTitle;
			button.ToolTipDescription = command.ToolTipDescription;
			button.SmallImageSource = Icon(command.Image);
		}

		/// <summary>
		/// The icon at a pack URI; a blank placeholder when the program carries no such image.
		/// </summary>
		private static ImageSource Icon(string uri)
		{
			try
			{
				// A null resource stream and an IOException both end in Blank, so a missing image
				// never stops the ribbon setup.
				var info = Application.GetResourceStream(new Uri(uri));
				if (info != null)
				{
					var image = new BitmapImage();
					image.BeginInit();
					image.StreamSource = info.Stream;
					// OnLoad reads the whole stream during EndInit, so the image does not depend
					// on the resource stream after this method returns.
					image.CacheOption = BitmapCacheOption.OnLoad;
					image.EndInit();
					return image;
				}
			}
			catch (IOException)
			{
			}
			return Blank;
		}

		/// <summary>
		/// Creates a single 96-dpi Bgra32 pixel whose four bytes are all zero. Its alpha is
		/// therefore zero and it draws fully transparent; the stride of 4 bytes covers that one
		/// pixel. The same instance is shared by every item that lacks an image.
		/// </summary>
		private static readonly ImageSource Blank = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4);

		/// <summary>
		/// Builds a single-column gallery inside the combo. The category lists UnitStyles, and the
		/// gallery's SelectedItem is bound two-way to SelectedUnitStyle. Picking a style therefore
		/// writes it back to the DataContext, and a change made there updates the combo.
		/// </summary>
		private static FrameworkElement UnitStyleCombo()
		{
			var combo = new RibbonComboBox { Label = "Units", IsEditable = false };
			var gallery = new RibbonGallery { MaxColumnCount = 1 };
			var category = new RibbonGalleryCategory();
			category.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("UnitStyles"));
			gallery.Items.Add(category);
			gallery.SetBinding(RibbonGallery.SelectedItemProperty, new Binding("SelectedUnitStyle") { Mode = BindingMode.TwoWay });
			combo.Items.Add(gallery);
			return combo;
		}

		/// <summary>
		/// Each recent-file entry becomes a menu item that shows FileName, with FilePath as its
		/// tool tip. The path-less Binding passes the whole entry as the CommandParameter of
		/// OpenRecentFile, whose handler in MainWindow accepts either a RecentFileItem or a string
		/// path.
		/// </summary>
		private static FrameworkElement RecentFiles()
		{
			var list = new ItemsControl();
			list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RecentFiles"));
			var factory = new FrameworkElementFactory(typeof(RibbonApplicationMenuItem));
			factory.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding("FileName"));
			factory.SetBinding(FrameworkElement.ToolTipProperty, new Binding("FilePath"));
			factory.SetValue(MenuItem.CommandProperty, UICommands.OpenRecentFile);
			factory.SetBinding(MenuItem.CommandParameterProperty, new Binding());
			list.ItemTemplate = new DataTemplate { VisualTree = factory };
			var panel = new DockPanel();
			var title = new TextBlock { Text = "Recent Files", FontWeight = FontWeights.Bold, Margin = new Thickness(4) };
			// The title is docked to the top, and the list, as the DockPanel's last child, fills
			// the rest of the pane.
			DockPanel.SetDock(title, Dock.Top);
			panel.Children.Add(title);
			panel.Children.Add(list);
			return panel;
		}
	}
}
