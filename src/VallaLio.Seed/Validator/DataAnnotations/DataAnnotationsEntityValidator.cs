using System;
using System.Collections.Generic;
using System.Data;

namespace VallaLio.Seed.Validator.DataAnnotations
{
    /// <summary>
    /// Reports a data failure by its innermost message, coded with that exception's type name.
    /// </summary>
    public class DataAnnotationsEntityValidator : IEntityValidator
    {
        public virtual IEnumerable<InvalidItem> ReportFromDataException(DataException ex)
        {
            Exception inner = ex;
            while (inner.InnerException != null)
                inner = inner.InnerException;

            return new List<InvalidItem> { new InvalidItem(inner.Message, inner.GetType().Name) };
        }
    }
}
