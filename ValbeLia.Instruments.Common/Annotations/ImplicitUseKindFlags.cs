using System;

namespace ValbeLia.Annotations
{
    /// <summary>
    /// This enumeration is used as bit-mask.
    /// The valid annotation combinations are:
    ///  - Default (=7 which is Access = Assign = InstantiatedWithFixedConstructorSignature = 1+2+4): when the identifier is an type, an instance of this type is created implicitly;
    ///                                                                                                when the identifier is a field, method or property, then it was accessed implicitly.
    ///  - Assign (=2): when the identifier is a field, a value is assigned to the field implicitly.
    ///  - Access (=1): when the identifier is a field, method or property, then it was accessed implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is the sum Access | Assign | InstantiatedWithFixedConstructorSignature, 1+2+4 =
        /// 7, so testing Default for any single one of those bits succeeds.
        /// </summary>
        Default = 7,
        /// <summary>
        /// Each flag occupies its own bit, so values may be combined with | and tested with &amp;;
        /// a new member needs the next unused power of two, here 16.
        /// </summary>
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Indicates that the marked type is instantiated implicitly (e.g. by a DI container),
        /// but we don't know which constructor parameters will be injected.
        /// Can be used for types that are always instantiated by a DI container,
        /// in a way that causes us to report incorrect "never used" warnings for them.
        ///
        /// Can only be applied on a type.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }

    /// <summary>
    /// This enumeration is used as bit-mask.
    /// The valid annotation combinations are:
    ///  - Default (1): when the target is marked type, then one instance of the type was created implicitly;
    ///                 when the target is a type member, then one instance of the containing type was implicitly created and this member access.
    ///  - Members (2): when the target is a marked type, then all type members were accessed implicitly and any type instances can be created implicitly.
    ///  - WithMembers (3): when the target is a marked type, then all type members were accessed implicitly and one instance of the type was created implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default and Itself share the value 1, so they are indistinguishable at runtime and
        /// ToString may report either name.
        /// </summary>
        Default = 1,
        Itself = 1,
        Members = 2,
        /// <summary>
        /// WithMembers is 1 | 2 = 3; a check for Members alone on a WithMembers value succeeds.
        /// </summary>
        WithMembers = Itself | Members,
    }
}
