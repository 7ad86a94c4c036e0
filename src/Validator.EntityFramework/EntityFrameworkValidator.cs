/*
 * Flattens an Entity Framework validation exception into invalid items, one per property error;
 * other data exceptions go to the base validator.
 */
namespace Validator.EntityFramework
{
    using VallaLio.Seed.Validator;
    using VallaLio.Seed.Validator.DataAnnotations;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Validation;
    using System.Linq;

    public class EntityFrameworkValidator : DataAnnotationsEntityValidator
    {
        public override IEnumerable<InvalidItem> ReportFromDataException(DataException ex)
        {
            // A failed cast gives null, which sends other DataException types to the base class.
            var dbEntityValidationException = ex as DbEntityValidationException;
            if (dbEntityValidationException != null)
            {
                // For example, two entities with three and one errors give four items, each using
                // the property name as Code.
                return dbEntityValidationException.EntityValidationErrors.SelectMany(
                entityValidationError => entityValidationError.ValidationErrors,
                (entityValidationError, validationError)
                    => new InvalidItem { Message = validationError.ErrorMessage, Code = validationError.PropertyName });
            }
            return base.ReportFromDataException(ex);
        }
    }
}
