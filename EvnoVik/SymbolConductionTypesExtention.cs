/*
 * Sorts SymbolConductionTypes values into groups through extension methods. Each method is a pure
 * switch that returns true for its listed members and false for any other value, including values
 * no case names.
 */
namespace EvnoVik
{
    public static class SymbolConductionTypesExtention
    {
        public static bool IsACConduction(this SymbolConductionTypes conduction)
        {
            switch (conduction)
            {
                // ACCC and ACMasked also count as AC, but ACFF does not.
                case SymbolConductionTypes.AC:
                case SymbolConductionTypes.ACCC:
                case SymbolConductionTypes.ACMasked:
                    return true;
            }
            return false;
        }
        public static bool IsBCConduction(this SymbolConductionTypes conduction)
        {
            switch (conduction)
            {
                case SymbolConductionTypes.BC:
                case SymbolConductionTypes.BCMasked:
                    return true;
            }
            return false;
        }
        public static bool IsFFConduction(this SymbolConductionTypes conduction)
        {
            switch (conduction)
            {
                // The combined BCFF and ACFF values fall only in this group, not in the AC or BC
                // groups above.
                case SymbolConductionTypes.FF:
                case SymbolConductionTypes.BCFF:
                case SymbolConductionTypes.ACFF:
                    return true;
            }
            return false;
        }
        public static bool IsUnaidedFFConduction(this SymbolConductionTypes conduction)
        {
            switch (conduction)
            {
                // Unlike IsFFConduction, only plain FF matches here, so BCFF and ACFF return
                // false.
                case SymbolConductionTypes.FF:
                    return true;
            }
            return false;
        }
    }
}
