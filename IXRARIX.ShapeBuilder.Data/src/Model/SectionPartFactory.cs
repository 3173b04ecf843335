/*
 * Writes and reads structural section parts of three concrete types, wrapping each in version
 * markers and a type key. Read turns the key back into a new, empty part of the right class with
 * NewFromKey, and that part's own Read then consumes its data, so Write and Read must keep the
 * order version, key, part, version.
 */
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using System;
using System.IO;

namespace IXRARIX.ShapeBuilder.Data.Model
{
    public static class SectionPartFactory
    {
        private static int FirstVersion { get { return 20130723; } }
        private static int CurrentVersion { get { return 20130723; } }
        #region api

        #region file
        static SerializeFactory.ISerializeFactoryWorker<StructuralSectionPart> smWorker = new SectionPartCodedArrayWorker();

        private class SectionPartCodedArrayWorker : SerializeFactory.CodedArrayWorker<StructuralSectionPart>
        {
            /// <summary>
            /// The types the worker can encode; the constructor asserts the type check whenever the
            /// worker is created.
            /// </summary>
            static Type[] partTypes = [
                        typeof(DatabaseSectionPart),
                        typeof(ImportedStructuralSectionPart),
                        typeof(ParametricStructuralSectionPart)];

            public SectionPartCodedArrayWorker() : base(partTypes)
            {
                string s = nameof(SectionPartCodedArrayWorker) + ": did you add or remove a structural section part type?";

                Debugging.AssertCondition(DoubleCheckTypeArray(), s);
            }
        }
        #endregion

        public static void Write(BinaryWriter stream, StructuralSectionPart shape)
        {
            stream.Write(CurrentVersion);

            smWorker.WriteKey(stream, shape);

            shape.Write(stream);

            stream.Write(CurrentVersion);
        }

        public static StructuralSectionPart Read(BinaryReader stream, IReadReference project)
        {
            int version = ReadFile.CheckVersion(stream, nameof(SectionPartFactory), CurrentVersion);

            // Creates an empty part of the keyed type, whose own Read then consumes the rest of
            // its data.
            StructuralSectionPart shape = smWorker.NewFromKey(stream, version);

            shape.Read(stream, project);

            ReadFile.DoubleCheckVersion(stream, version);

            return shape;
        }
        #endregion
    }
}
