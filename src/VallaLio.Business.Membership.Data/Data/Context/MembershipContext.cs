/*
 * Defines the Entity Framework 6 code-first context for the membership store, with one DbSet per
 * entity: applications, members, users, roles, authentication method values, attribute values and
 * UID types. OnModelCreating shapes the generated schema. It drops plural table names and
 * convention-based cascade deletes, puts tables in the Mbr schema, and declares unique indexes on
 * codes and user names. It also declares composite indexes on member identifiers and attribute
 * lookup keys. Each composite index gets one name from GetIndexName, which every column of that
 * key shares, and its position argument sets the column order.
 */
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using AuthMethodValue = VallaLio.Business.Membership.Domain.AuthMethodContext.AuthMethodValue;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Seed.NLayer.Data.EntityFramework;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Annotations;

namespace VallaLio.Business.Membership.Data.Context
{
    public class MembershipContext : EfContextBase
    {
        public DbSet<Application> Application
        {
            get;
            set;
        }

        public DbSet<Member> Member
        {
            get;
            set;
        }

        public DbSet<AuthMethodValue> AuthMethodValue
        {
            get;
            set;
        }
        public DbSet<MemberAttributeValue> MemberAttributeValue
        {
            get;
            set;
        }
        public DbSet<Role> Role
        {
            get;
            set;
        }
        public DbSet<User> User
        {
            get;
            set;
        }
        public DbSet<UserAttributeValue> UserAttributeValue
        {
            get;
            set;
        }

        public DbSet<UidType> UidType
        {
            get;
            set;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this convention EF6 would pluralise table names. Removing it means each
            // table takes its entity's class name unchanged.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
            // With this convention removed, required one-to-many relationships get no cascade
            // delete. Deleting a parent row that still has children then fails instead of removing
            // the children.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.OneToManyCascadeDeleteConvention>();

            // Every table mapped here lands in the Mbr schema unless it is explicitly mapped
            // elsewhere.
            modelBuilder.HasDefaultSchema("Mbr");

            // Bounding UserName at 100 characters keeps the column usable as the index key
            // declared near the end of this method.
            modelBuilder.Entity<User>().Property(r => r.UserName).HasMaxLength(100);

            modelBuilder.Entity<Application>().Property(e => e.Code).HasColumnAnnotation("Index",
                            new IndexAnnotation(new System.ComponentModel.DataAnnotations.Schema.IndexAttribute(GetIndexName<Application>(x => x.Code), 1 ) { IsUnique = true }));

            modelBuilder.Entity<Role>().Property(e => e.Code).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(GetIndexName<Role>(x => x.Code)) { IsUnique = true }));

            modelBuilder.Entity<UidType>().Property(e => e.Code).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(GetIndexName<UidType>(x => x.Code)) { IsUnique = true }));

            // indexName is reused for several composite indexes. Each block must finish its
            // columns before it is reassigned, or columns would join the wrong index.
            var indexName = GetIndexName<Member>(x => new { x.UidCode, x.UidSerie });
            modelBuilder.Entity<Member>().Property(e => e.UidCode).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 1) { IsUnique = true }));

            // Both columns carry IsUnique so the shared index definition agrees. Uniqueness
            // applies to the pair: two members with the same UidCode but different UidSerie values
            // are allowed, while repeating both values is rejected.
            modelBuilder.Entity<Member>().Property(e => e.UidSerie).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 2) { IsUnique = true }));


            // This index, like the next two composites, is not unique. A member may hold duplicate
            // (MemberId, AttributeCode) rows, and the index only speeds lookups that start with
            // MemberId.
            indexName = GetIndexName<MemberAttributeValue>(x => new { x.MemberId, x.AttributeCode });
            modelBuilder.Entity<MemberAttributeValue>().Property(e => e.MemberId).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 1)));
            modelBuilder.Entity<MemberAttributeValue>().Property(e => e.AttributeCode).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 2)));

            indexName = GetIndexName<UserAttributeValue>(x => new { x.UserId, x.AttributeCode });
            modelBuilder.Entity<UserAttributeValue>().Property(e => e.UserId).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 1)));
            modelBuilder.Entity<UserAttributeValue>().Property(e => e.AttributeCode).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 2)));

            // The key order is UserId, AuthMethodCode, AttributeCode, Value. Queries filtering on
            // a leading prefix, such as UserId alone or UserId plus AuthMethodCode, can use this
            // index.
            indexName = GetIndexName<AuthMethodValue>(x => new { x.UserId, x.AuthMethodCode, x.AttributeCode, x.Value });
            modelBuilder.Entity<AuthMethodValue>().Property(e => e.UserId).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 1 )));
            modelBuilder.Entity<AuthMethodValue>().Property(e => e.AuthMethodCode).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 2 )));
            modelBuilder.Entity<AuthMethodValue>().Property(e => e.AttributeCode).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 3)));
            modelBuilder.Entity<AuthMethodValue>().Property(e => e.Value).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute(indexName, 4)));


            // This attribute passes no name, so EF derives the index name from the column itself.
            // Because the index is unique, the database rejects a second user with the same
            // UserName.
            modelBuilder.Entity<User>().Property(e => e.UserName).HasColumnAnnotation("Index",
                            new IndexAnnotation(new IndexAttribute() { IsUnique = true }));

            // The base configuration runs after the mappings above.
            base.OnModelCreating(modelBuilder);
        }
    }
}
