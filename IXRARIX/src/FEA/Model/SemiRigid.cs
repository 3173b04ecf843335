/*
 * Three SemiRigid kinds: Constant, Bilinear and PowerModel.
 */
namespace IXRARIX.FEA.Model
{
    public  enum SemiRigid { Constant, Bilinear, PowerModel }
}
