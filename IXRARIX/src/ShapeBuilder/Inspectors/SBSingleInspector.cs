/*
 * Extends the single-object inspector so that the dialog button of the advanced load help property
 * opens a help picture in a separate tool window; other properties open nothing here. The picture
 * is an embedded resource read from the assembly of the runtime type.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Reflection;
using IXRARIX.Data.Management;
using Window = System.Windows.Window;

namespace IXRARIX.ShapeBuilder.Inspectors
{
   public class SBSingleInspector : UI.Inspector.SingleInspector
   {
      public SBSingleInspector(IXRARIX.Data.UIObject uiObj) : base(uiObj)
      {
      }

      public override void ShowDialog(string propertyName)
      {
         string imageName = null; double width = 350; double height = 350;
         if (propertyName == nameof(Management.ViewModels.UIAdvancedLoad.AdvLoadHelp))
         {
            imageName = "IXRARIX.ShapeBuilder.Controls.Image.AdvLoadHelp.png";
            width = 870; height = 440;
         }

         if (imageName != null)
         {
            var asm = Assembly.GetAssembly(GetType());
            var strm = asm.GetManifestResourceStream(imageName);
            // A missing resource gives a null stream, and then no window opens.
            if (strm != null)
            {
               var window = new Window();
               var img = new Image();
               var src = new BitmapImage();
               src.BeginInit();
               src.StreamSource = strm;
               src.EndInit();
               img.Source = src;
               // Stretch None draws the image at its native size, so the window size set below
               // decides how much of it is visible.
               img.Stretch = System.Windows.Media.Stretch.None;
               window.Content = img;
               window.Height = height;
               window.Width = width;
               window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
               window.WindowStyle = WindowStyle.ToolWindow;
               // Setting the owner lets CenterOwner place the window over MainWindow.UIParent;
               // Show returns at once, so the window is non-modal.
               window.Owner = MainWindow.UIParent;
               window.Title = Controller<Data.ShapeProject, Data.Change>.ProductName;
               window.Show();
            }
         }
      }
   }
}
