// Stand-in for SQL Server (the MembershipContext database), written for this project: in-memory rows shared by every context in the process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Seed.NLayer.Data;
using IDataContext = VallaLio.Seed.NLayer.Data.IDataContext;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Seed.Validator;

namespace VallaLio.Business.Membership.Data.Memory
{
    /// <summary>
    /// Unit of work over the process-wide rows, doing for the domain's calls what MembershipContext does
    /// over SQL Server: adds and removes wait for ApplyChanges, which stores every new entity reached
    /// through navigation properties, sets their foreign keys and gives auto-increment keys.
    /// </summary>
    public class MemoryDataContext : IDataContext
    {
        static readonly List<EntityBase> Rows = new List<EntityBase>();
        static readonly Dictionary<Type, int> LastIds = new Dictionary<Type, int>();

        readonly HashSet<EntityBase> tracked = new HashSet<EntityBase>();
        readonly List<EntityBase> added = new List<EntityBase>();
        readonly List<EntityBase> removed = new List<EntityBase>();

        /// <summary>
        /// The store starts with what MembershipContextCoreInitializer seeds into a migrated database.
        /// </summary>
        static MemoryDataContext()
        {
            var seed = new MemoryDataContext();
            foreach (var item in CodeConst.UidType.Values())
                seed.added.Add(new UidType { Code = item.Code, Name = item.Name, Description = item.Description });
            var membership = CodeConst.Application.Membership;
            seed.added.Add(new Application { Code = membership.Code, Name = membership.Name, Description = membership.Description });
            seed.ApplyChanges();
        }

        public IDataView<TEntity, TKey> GetView<TEntity, TKey>() where TEntity : Entity<TKey>
        {
            return new MemoryDataView<TEntity, TKey>(this);
        }

        public void ApplyChanges(bool rollbackIfFail = false)
        {
            lock (Rows)
            {
                // A tracked row another context has deleted since is not written back.
                var stored = new HashSet<EntityBase>(Rows);
                var reached = new List<EntityBase>();
                var seen = new HashSet<EntityBase>(removed);
                foreach (var entity in tracked.Where(stored.Contains).Concat(added).ToList())
                    Walk(entity, reached, seen);

                var fresh = reached.Where(entity => !stored.Contains(entity)).ToList();
                Validate(fresh);

                foreach (var entity in removed)
                {
                    Rows.Remove(entity);
                    foreach (var row in Rows)
                        foreach (var property in Navigations(row.GetType()).Where(p => ElementType(p) != null))
                            RemoveFrom(property.GetValue(row), ElementType(property), entity);
                }

                foreach (var entity in fresh)
                {
                    GiveKey(entity);
                    Rows.Add(entity);
                }

                reached.ForEach(SetForeignKeys);
                reached.ForEach(entity => tracked.Add(entity));
                removed.ForEach(entity => tracked.Remove(entity));
                added.Clear();
                removed.Clear();
            }
        }

        internal List<TEntity> Stored<TEntity>() where TEntity : EntityBase
        {
            lock (Rows)
                return Rows.OfType<TEntity>().ToList();
        }

        /// <summary>
        /// Rows handed out are watched, as Entity Framework's change tracker does, so that ApplyChanges
        /// finds the new entities added to them.
        /// </summary>
        internal List<TEntity> Track<TEntity>(List<TEntity> rows) where TEntity : EntityBase
        {
            rows.ForEach(row => tracked.Add(row));
            return rows;
        }

        internal void Add(EntityBase entity)
        {
            added.Add(entity);
        }

        internal void Remove(EntityBase entity)
        {
            added.Remove(entity);
            removed.Add(entity);
        }

        /// <summary>
        /// Collects the entity and everything reachable from it through references and collections.
        /// </summary>
        static void Walk(EntityBase entity, List<EntityBase> reached, HashSet<EntityBase> seen)
        {
            if (entity == null || !seen.Add(entity))
                return;

            reached.Add(entity);
            foreach (var property in Navigations(entity.GetType()))
            {
                var value = property.GetValue(entity);
                if (value is EntityBase reference)
                    Walk(reference, reached, seen);
                else if (value != null)
                    foreach (var item in ((IEnumerable)value).Cast<EntityBase>().ToList())
                        Walk(item, reached, seen);
            }
        }

        /// <summary>
        /// Data annotations are checked as Entity Framework checks them on SaveChanges; the report
        /// carries each message with its member name as code.
        /// </summary>
        static void Validate(IEnumerable<EntityBase> entities)
        {
            var results = new List<ValidationResult>();
            foreach (var entity in entities)
                System.ComponentModel.DataAnnotations.Validator.TryValidateObject(entity, new ValidationContext(entity), results, true);

            if (results.Any())
                throw new BusinessRulesException(results.Select(r => new InvalidItem(r.ErrorMessage, r.MemberNames.FirstOrDefault())).ToList());
        }

        /// <summary>
        /// An auto-increment entity with no key gets the next one of its table, as an identity column does.
        /// </summary>
        static void GiveKey(EntityBase entity)
        {
            var autoInc = entity as EntityAutoInc;
            if (autoInc == null)
                return;

            int last;
            LastIds.TryGetValue(entity.GetType(), out last);
            if (autoInc.Id == 0)
                autoInc.Id = last + 1;
            LastIds[entity.GetType()] = Math.Max(last, autoInc.Id);
        }

        /// <summary>
        /// A reference sets the key named after it (User.Member sets MemberId; AuthMethodAttribute.Method
        /// sets AuthMethodId); a collection sets its items' key named after the owner (User.AuthValues
        /// sets each value's UserId).
        /// </summary>
        static void SetForeignKeys(EntityBase entity)
        {
            foreach (var property in Navigations(entity.GetType()))
            {
                var value = property.GetValue(entity);
                if (value is EntityBase principal)
                {
                    if (!SetKey(entity, property.Name + "Id", principal))
                        SetKey(entity, principal.GetType().Name + "Id", principal);
                }
                else if (value != null)
                    foreach (var item in ((IEnumerable)value).Cast<EntityBase>())
                        SetKey(item, entity.GetType().Name + "Id", entity);
            }
        }

        static bool SetKey(EntityBase dependent, string name, EntityBase principal)
        {
            var key = dependent.GetType().GetProperty(name);
            if (key == null || !key.CanWrite || (Nullable.GetUnderlyingType(key.PropertyType) ?? key.PropertyType) != principal.Key.GetType())
                return false;

            key.SetValue(dependent, principal.Key);
            return true;
        }

        static void RemoveFrom(object collection, Type elementType, EntityBase entity)
        {
            if (collection != null && elementType.IsInstanceOfType(entity))
                typeof(ICollection<>).MakeGenericType(elementType).GetMethod("Remove").Invoke(collection, new object[] { entity });
        }

        /// <summary>
        /// Public properties holding an entity or a collection of entities.
        /// </summary>
        static IEnumerable<PropertyInfo> Navigations(Type type)
        {
            return type.GetProperties().Where(p => p.GetIndexParameters().Length == 0 &&
                (typeof(EntityBase).IsAssignableFrom(p.PropertyType) || ElementType(p) != null));
        }

        static Type ElementType(PropertyInfo property)
        {
            var type = property.PropertyType;
            if (!type.IsGenericType || !typeof(IEnumerable).IsAssignableFrom(type))
                return null;

            var element = type.GetGenericArguments()[0];
            return typeof(EntityBase).IsAssignableFrom(element) ? element : null;
        }
    }
}
