/*
 * Writes and reads a StructuralSectionPart of any listed subtype by storing a type key before the
 * part's own data. A single static worker, created once in the static constructor, writes the key
 * for a part and on reading creates a new instance from that key. The instance then reads its own
 * fields. Each record is framed by the version number at both ends.
 */
using System.IO;
namespace IXRARIX.ShapeBuilder.Data.Model
{
    public static class SectionPartFactory
    {

        #region static code to read and write an instance of a StructuralSectionPart class from a *.IXRARIX file

        private static Core.Utility.SerializeFactory.ISerializeFactoryWorker<StructuralSectionPart> smWorker;

        static SectionPartFactory()
        {
            smWorker = new SectionPartCodedArrayWorker();
        }

        private class SectionPartCodedArrayWorker : Core.Utility.SerializeFactory.CodedArrayWorker<StructuralSectionPart>
        {
            private static System.Type[] partTypes;
            static SectionPartCodedArrayWorker()
            {
                // Part types known to this worker.
                partTypes = new System.Type[]{typeof(ArrayPart),
                                                typeof(ParametricStructuralSectionPart),
                                                typeof(ExcelBasedStructuralSectionPartE)};
            }
        }


        private static int FirstVersion { get { return 20130723; } }
        private static int CurrentVersion { get { return 20130723; } }
        public static void Write(System.IO.BinaryWriter stream, StructuralSectionPart shape)
        {
            stream.Write(CurrentVersion);
            // The key must come before the part data, because Read needs it to construct the right
            // subtype before that subtype can read its fields.
            smWorker.WriteKey(stream, shape);
            shape.Write(stream);
            stream.Write(CurrentVersion);
        }

        public static StructuralSectionPart Read(System.IO.BinaryReader stream, Core.Interfaces.IReadReference project)
        {
            int v = Core.Interfaces.ReadFile.CheckVersion(stream, "SectionPartFactory", CurrentVersion);
            // The version returned by CheckVersion is passed to NewFromKey along with the stream.
            StructuralSectionPart p = smWorker.NewFromKey(stream, v);
            p.Read(stream, project);
            Core.Interfaces.ReadFile.DoubleCheckVersion(stream, v);
            return p;
        }

        #endregion
    }

}
