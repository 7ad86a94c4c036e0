/*
 * Supplies the Entity Framework validator to callers through the IEntityValidatorProvider
 * interface.
 */
namespace Validator.EntityFramework
{
    using VallaLio.Seed.Validator;

    public class EntityFrameworkValidatorProvider : IEntityValidatorProvider
    {
        public IEntityValidator Create()
        {
            return new EntityFrameworkValidator();
        }
    }
}
