/*
 * Load categories for ceilings, coverings, floor fill and finish, wood floors, partitions and
 * walls, plus Custom (8).
 */
namespace IXRARIX.Data.Load {
    public enum Categories {
        Ceilings = 0,

        CoveringsRoofAndWall = 1,

        FloorFill = 2,

        FloorsFinish = 3,

        WoodFloor = 4,

        FramePartition = 5,

        FrameWall = 6,

        MasonryWall = 7,

        Custom = 8,
    }
}
