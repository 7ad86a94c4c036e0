using System.Collections.Generic;
using System.Data;

namespace VallaLio.Seed.Validator
{
    public interface IEntityValidator
    {
        /// <summary>
        /// Turns a data-layer failure into the report of broken rules shown to the caller.
        /// </summary>
        IEnumerable<InvalidItem> ReportFromDataException(DataException ex);
    }

    public interface IEntityValidatorProvider
    {
        IEntityValidator Create();
    }

    public static class EntityValidatorFactory
    {
        static IEntityValidatorProvider provider;

        public static void SetProvider(IEntityValidatorProvider validatorProvider)
        {
            provider = validatorProvider;
        }

        public static IEntityValidator CreateValidator()
        {
            return provider.Create();
        }
    }
}
