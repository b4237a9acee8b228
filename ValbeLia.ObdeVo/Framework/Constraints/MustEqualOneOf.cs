/*
 * Copies the allowed values once and checks membership with the list's default equality, so later
 * changes to the source sequence do not alter the constraint.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.ObdeVo.Framework.Constraints
{
    /// <summary>
    /// Satisfied by a value equal to one of the allowed values.
    /// </summary>
    public class MustEqualOneOf<T>
    {
        private readonly List<T> allowedValues;

        public MustEqualOneOf(IEnumerable<T> allowedValues)
        {
            this.allowedValues = new List<T>(allowedValues);
        }

        public bool IsSatisfiedBy(T value)
        {
            return allowedValues.Contains(value);
        }

        public override string ToString()
        {
            // With allowed values 1, 2 and 3 this gives "must equal one of 1, 2, 3", which
            // ConstraintUtil puts after the rejected value.
            return "must equal one of " + string.Join(", ", allowedValues.Select(v => v.ToString()));
        }
    }
}
