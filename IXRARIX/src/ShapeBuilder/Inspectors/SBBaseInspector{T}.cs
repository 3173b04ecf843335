/*
 * Keeps a typed list of the UI objects an inspector shows and gives it to the base class as
 * Objects. ResetObjects refills that list from GetUIObjects.
 */
using System.Collections.Generic;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.ShapeBuilder.Management.ViewModels;
using IXRARIX.Data;

namespace IXRARIX.ShapeBuilder.Inspectors
{
   /// <summary>Abstraction of inspectors that are specific to ShapeBuilder</summary>
   public abstract class SBBaseInspector<T> : SBBaseInspector where T : IXRARIX.Data.UIObject
   {
      protected readonly List<T> mObjects;
      protected abstract IEnumerable<T> GetUIObjects();
      protected override IEnumerable<IXRARIX.Data.UIObject> Objects => mObjects;
      public IEnumerable<T> UIObjects => mObjects;

      #region Construction

      protected SBBaseInspector(IEnumerable<T> uiObjects)
      {
         // The constructor's sequence is copied once. Later changes reach the list only through
         // ResetObjects.
         mObjects = uiObjects.ToList();
      }

      #endregion
      #region Refresh Data

      /// <summary>Reset the UI objects and refresh the inspector</summary>
      protected override bool ResetObjects()
      {
         mObjects.Clear();
         var gather = GetUIObjects();
         // The result of GetUIObjects is enumerated twice, once by Any and once by AddRange. When
         // nothing is gathered, the list stays empty, no refresh runs and false is returned.
         if (gather.Any())
         {
            mObjects.AddRange(gather);
            OnCategoriesInvalid();
            Refresh();
            return true;
         }
         return false;
      }

      #endregion
   };
}
