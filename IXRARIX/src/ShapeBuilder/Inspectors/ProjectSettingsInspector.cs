/*
 * Shows the project settings in the inspector through one shared instance, which TryConstruct
 * hands out only while a project is open. The instance is built once, when the type is first used,
 * and GetUIObjects reads UIProjectSettings.Instance again on each call.
 */
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Utility;
using IXRARIX.ShapeBuilder.Data;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.ShapeBuilder.Management.ViewModels;
using IXRARIX.UI.Dialogs;

namespace IXRARIX.ShapeBuilder.Inspectors
{
   public class ProjectSettingsInspector : SBBaseInspector<UIProjectSettings>
   {
      private static readonly ProjectSettingsInspector Instance = new ProjectSettingsInspector();

      private ProjectSettingsInspector() : base(GetUISettings())
      {
      }

      /// <summary>Create a new inspector if the current parts are of a consistent type</summary>
      public static ProjectSettingsInspector TryConstruct()
      {
         return SB.Controller.IsProjectOpen ? Instance : null;
      }

      private static IEnumerable<UIProjectSettings> GetUISettings() => UIProjectSettings.Instance.SequenceOne().ToList();

      protected override IEnumerable<UIProjectSettings> GetUIObjects() => GetUISettings();

      protected override bool IncludesDelete() => false;

      internal override bool HandleChange(ChangeType change)
      {
         // Every change type just refreshes, and returning true keeps this inspector instead of
         // having it removed from the cache.
         Refresh();
         return true;
      }

      public override void ShowDialog(string propertyName)
      {
         if (propertyName == "Options")
         {
            // The dialog result is applied to the project only when a non-null result comes back.
            var dlg = AdvancedMesherOptionsDialog.SetMesherOptions(SB.Controller.Project.MeshOptions);
            if (dlg != null)
               SB.Controller.ModifyMeshOptions(dlg);
         }
      }
   }
}
