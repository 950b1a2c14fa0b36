/*
 * Two bitwise flag enums where each Default combines other members: the use-kind Default is
 * Access, Assign and fixed-signature instantiation (value 7), and the target Default equals
 * Itself.
 */
using System;

namespace CalroVex.MercuryCommonViewModels.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8,
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
