/*
 * Holds summary figures from a finite element analysis as one mutable record that can later be
 * sealed: degrees of freedom, stiffness terms, node, member, plate and spring counts, the extreme
 * stiffness diagonals, locked degrees of freedom and a list of lowest frequencies. Every setter
 * calls CheckFreeze first, so values can be written in any order until Freeze is called. After
 * that, any write throws while reads keep working.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using IXRARIX.Core.Utility;
namespace IXRARIX.FEA.Results.Engine
{
    /// <summary>
    /// A new instance reads as zero for every count and diagonal and as an empty frequency list, so
    /// an unset value never fails to read.
    /// </summary>
    public class AnalysisInformation
    {
        /// <summary>
        /// Only Freeze sets this, and the shown code has no way to clear it, so freezing is one-way
        /// for the life of the object.
        /// </summary>
        private bool mIsFrozen;
        private int mTotalDegreesOfFreedom;
        private int mNumberOfTermsInStiffnessMatrix;
        private int mNumberOfNodesInFEMModel;
        private int mNumberOfMembersInFEModel;
        private int mNumberOfUniqueMembersInFEModel;
        private int mNumberOfPlatesInFEModel;
        private int mNumberOfUniquePlatesInFEModel;
        private int mNumberOfSpringsInFEModel;
        private double mMaximumStiffnessDiagonal;
        private double mMinimumStiffnessDiagonal;
        private int mDOFSThatWereLocked;
        /// <summary>
        /// Kept as an immutable list, so the getter can hand out the stored list itself and callers
        /// cannot change its contents.
        /// </summary>
        private ImmutableList<double> mLowestFrequencies;
        /// <summary>
        /// Most assignments repeat the runtime defaults. The one that matters is the frequency
        /// list, which would otherwise be null and make the getter return null.
        /// </summary>
        public AnalysisInformation()
        {
            mIsFrozen = false;
            mTotalDegreesOfFreedom = 0;
            mNumberOfTermsInStiffnessMatrix = 0;
            mNumberOfNodesInFEMModel = 0;
            mNumberOfMembersInFEModel = 0;
            mNumberOfUniqueMembersInFEModel = 0;
            mNumberOfPlatesInFEModel = 0;
            mNumberOfUniquePlatesInFEModel = 0;
            mNumberOfSpringsInFEModel = 0;
            mMaximumStiffnessDiagonal = 0;
            mMinimumStiffnessDiagonal = 0;
            mDOFSThatWereLocked = 0;
            mLowestFrequencies = ImmutableList<double>.Empty;
        }
        /// <summary>
        /// Calling this again changes nothing. From here on, every setter throws instead of
        /// writing.
        /// </summary>
        public void Freeze()
        {
            mIsFrozen = true;
        }
        public bool IsFrozen
        {
            get
            {
                return mIsFrozen;
            }
        }
        /// <summary>
        /// Every setter runs this guard before assigning, so a rejected write leaves the old value
        /// in place.
        /// </summary>
        private void CheckFreeze()
        {
            if (IsFrozen)
            {
                throw new IXRARIXException("Frozen analysis information cannot be modified.");
            }
        }
        /// <summary>
        /// This and each following property store whatever value is given, with no range or
        /// consistency check against the other counts.
        /// </summary>
        public int TotalDegreesOfFreedom
        {
            get
            {
                return mTotalDegreesOfFreedom;
            }
            set
            {
                CheckFreeze();
                mTotalDegreesOfFreedom = value;
            }
        }
        public int NumberOfTermsInStiffnessMatrix
        {
            get
            {
                return mNumberOfTermsInStiffnessMatrix;
            }
            set
            {
                CheckFreeze();
                mNumberOfTermsInStiffnessMatrix = value;
            }
        }
        public int NumberOfNodesInFEMModel
        {
            get
            {
                return mNumberOfNodesInFEMModel;
            }
            set
            {
                CheckFreeze();
                mNumberOfNodesInFEMModel = value;
            }
        }
        public int NumberOfMembersInFEModel
        {
            get
            {
                return mNumberOfMembersInFEModel;
            }
            set
            {
                CheckFreeze();
                mNumberOfMembersInFEModel = value;
            }
        }
        public int NumberOfUniqueMembersInFEModel
        {
            get
            {
                return mNumberOfUniqueMembersInFEModel;
            }
            set
            {
                CheckFreeze();
                mNumberOfUniqueMembersInFEModel = value;
            }
        }
        public int NumberOfPlatesInFEModel
        {
            get
            {
                return mNumberOfPlatesInFEModel;
            }
            set
            {
                CheckFreeze();
                mNumberOfPlatesInFEModel = value;
            }
        }
        public int NumberOfUniquePlatesInFEModel
        {
            get
            {
                return mNumberOfUniquePlatesInFEModel;
            }
            set
            {
                CheckFreeze();
                mNumberOfUniquePlatesInFEModel = value;
            }
        }
        public int NumberOfSpringsInFEModel
        {
            get
            {
                return mNumberOfSpringsInFEModel;
            }
            set
            {
                CheckFreeze();
                mNumberOfSpringsInFEModel = value;
            }
        }
        /// <summary>
        /// Stays 0 until set, so a 0 here cannot tell an unset value from a real zero. The same
        /// holds for the minimum below.
        /// </summary>
        public double MaximumStiffnessDiagonal
        {
            get
            {
                return mMaximumStiffnessDiagonal;
            }
            set
            {
                CheckFreeze();
                mMaximumStiffnessDiagonal = value;
            }
        }
        public double MinimumStiffnessDiagonal
        {
            get
            {
                return mMinimumStiffnessDiagonal;
            }
            set
            {
                CheckFreeze();
                mMinimumStiffnessDiagonal = value;
            }
        }
        public int DOFSThatWereLocked
        {
            get
            {
                return mDOFSThatWereLocked;
            }
            set
            {
                CheckFreeze();
                mDOFSThatWereLocked = value;
            }
        }
        public IReadOnlyList<double> LowestFrequencies
        {
            get
            {
                return mLowestFrequencies;
            }
            // The freeze check runs before ToImmutableOrEmpty is called, so a frozen object
            // rejects the write without converting anything. On success, the converted result
            // replaces the whole stored list.
            set
            {
                CheckFreeze();
                mLowestFrequencies = value.ToImmutableOrEmpty();
            }
        }
    }
}
