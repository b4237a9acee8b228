/*
 * Extension methods sort SymbolConductionTypes values into three groups by matching each value
 * against a fixed set of members, and AllValues gives a list of the values these tests consider.
 * Among the listed values, the three groups share no member, and UnDefined belongs to none, so all
 * four tests return false for it.
 */
using System.Collections.Generic;

namespace EvnoVik
{
    public static class SymbolConductionTypesExtension
    {
        public static bool IsACConduction(this SymbolConductionTypes conduction)
        {
            return conduction == SymbolConductionTypes.Phone ||
                conduction == SymbolConductionTypes.HFPhone ||
                conduction == SymbolConductionTypes.InsertPhone;
        }

        public static bool IsBCConduction(this SymbolConductionTypes conduction)
        {
            return conduction == SymbolConductionTypes.BC ||
                conduction == SymbolConductionTypes.BCForehead;
        }

        /// <summary>
        /// Plain FF and the aided, CI and BA variants, including the 2 forms, all count as FF here.
        /// </summary>
        public static bool IsFFConduction(this SymbolConductionTypes conduction)
        {
            return conduction == SymbolConductionTypes.FF ||
                conduction == SymbolConductionTypes.FFAided ||
                conduction == SymbolConductionTypes.FFAided2 ||
                conduction == SymbolConductionTypes.FFCI ||
                conduction == SymbolConductionTypes.FFCI2 ||
                conduction == SymbolConductionTypes.FFBA ||
                conduction == SymbolConductionTypes.FFBA2;
        }

        /// <summary>
        /// Narrower than IsFFConduction: FFAided, FFCI, FFBA and their 2 forms return false here
        /// but true there.
        /// </summary>
        public static bool IsUnaidedFFConduction(this SymbolConductionTypes conduction)
        {
            return conduction == SymbolConductionTypes.FF;
        }

        /// <summary>
        /// This is a single list shared by all callers, so anything added to or removed from it is
        /// seen everywhere.
        /// </summary>
        public static List<SymbolConductionTypes> AllValues = new List<SymbolConductionTypes>
        {
            SymbolConductionTypes.UnDefined,
            SymbolConductionTypes.Phone,
            SymbolConductionTypes.HFPhone,
            SymbolConductionTypes.InsertPhone,
            SymbolConductionTypes.BC,
            SymbolConductionTypes.BCForehead,
            SymbolConductionTypes.FF,
            SymbolConductionTypes.FFAided,
            SymbolConductionTypes.FFAided2,
            SymbolConductionTypes.FFCI,
            SymbolConductionTypes.FFCI2,
            SymbolConductionTypes.FFBA,
            SymbolConductionTypes.FFBA2,
        };
    }
}
