
/*
 * Four performance levels: Auto, Fast, Normal and Academic.
 */
namespace IXRARIX.FEA.LoadGeneration
{
    public enum Performance { Auto, Fast, Normal, Academic };
}
