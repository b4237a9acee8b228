namespace ValbeLia.ObdeVo.Framework.Constraints
{
    public static class ConstraintUtil
    {
        /// <summary>
        /// Throws a FrameworkException when value does not satisfy the constraint.
        /// </summary>
        public static void Verify<T>(MustEqualOneOf<T> constraint, T value)
        {
            if (!constraint.IsSatisfiedBy(value))
            {
                throw new FrameworkException(string.Format("{0} {1}", value, constraint));
            }
        }
    }
}
