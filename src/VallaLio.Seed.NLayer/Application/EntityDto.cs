namespace VallaLio.Seed.NLayer.Application
{
    public abstract class EntityDtoBase
    {
    }

    public abstract class EntityDto<T> : EntityDtoBase
    {
        public T Id { get; set; }
    }

    /// <summary>
    /// DTO identified by a key it builds from its own values.
    /// </summary>
    public abstract class EntityDtoCustomKey<T> : EntityDtoBase
    {
        public abstract T CustomKey();
    }
}
