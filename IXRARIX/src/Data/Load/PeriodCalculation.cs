/*
 * How the period is found: a user value or one of three named equations.
 */
namespace IXRARIX.Data.Load {
    public enum PeriodCalculation {
        User = 0,

        Eqn_12_8_7 = 1,

        Eqn_12_8_8 = 2,

        Eqn_12_8_9 = 3
    }
}
