/*
 * Checks the Entity Framework model, migrations and data layer of the membership context without a
 * database server. The static constructor installs NoServerConfiguration before any context is
 * built, so model building, EDMX output, migration scripting and LINQ-to-SQL translation all run
 * offline. Each test reads generated text, such as EDMX, a SQL script or a query's ToString, and
 * asserts on fragments of it. The shared IndexNames list ties the model test to the migration
 * script test. Tests that touch the view, repositories or validation call
 * UnityBootstrapping.Initialize first.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using VallaLio.Business.Membership.Data.Context;
using VallaLio.Business.Membership.Data.Migrations;
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Helper;
using VallaLio.Seed.NLayer.Data.EntityFramework;
using VallaLio.Seed.NLayer.Data.Ordering;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;
using VallaLio.Seed.NLayer.ExceptionHandling;
using Xunit;
using MigrationsConfiguration = VallaLio.Business.Membership.Migrations.Configuration;

namespace VallaLio.Membership.Tests
{
    /// <summary>
    /// SQL Server with no server: the provider manifest token is answered here and no database
    /// initializer runs, so no connection is opened.
    /// </summary>
    public class NoServerConfiguration : DbConfiguration
    {
        public NoServerConfiguration()
        {
            // EF6 normally opens a connection to ask the server for its manifest token, so
            // answering it here is what lets the model build with no server.
            SetManifestTokenResolver(new ManifestToken());
            // A null initializer stops EF from creating or checking the database the first time
            // each context is used.
            SetDatabaseInitializer<MembershipContext>(null);
            SetDatabaseInitializer<OlderContractContext>(null);
        }

        class ManifestToken : IManifestTokenResolver
        {
            /// <summary>
            /// The same token is returned for every connection, so generated SQL targets one fixed
            /// server version whatever the connection string says.
            /// </summary>
            public string ResolveManifestToken(DbConnection connection) { return "2008"; }
        }
    }

    /// <summary>A context of the older Commit/Rollback contract, for its repositories.</summary>
    public class OlderContractContext : BaseContext
    {
        /// <summary>
        /// Declaring the sets is what puts these entity types into this context's model.
        /// </summary>
        public DbSet<UidType> UidType { get; set; }
        public DbSet<OlderContractEntity> OlderContractEntity { get; set; }
    }

    /// <summary>
    /// Carries nothing beyond the Entity base, so Repository&lt;T&gt; can be tested on an entity
    /// with no properties of its own.
    /// </summary>
    public class OlderContractEntity : Entity
    {
    }

    public class EntityFrameworkTests
    {
        static EntityFrameworkTests()
        {
            // EF6 locks its configuration once any context has been used in the AppDomain and
            // rejects a later SetConfiguration, so this must run before any test builds a context;
            // the static constructor runs before the first instance is created.
            DbConfiguration.SetConfiguration(new NoServerConfiguration());
        }

        /// <summary>
        /// Index names the model must declare. The migration script test checks only the last
        /// three, after Skip(4).
        /// </summary>
        static readonly string[] IndexNames = { "__IX_Application_Code", "__IX_Role_Code", "__IX_UidType_Code",
            "__IX_Member_UidCode_UidSerie", "__IX_MemberAttributeValue_MemberId_AttributeCode",
            "__IX_UserAttributeValue_UserId_AttributeCode", "__IX_AuthMethodValue_UserId_AuthMethodCode_AttributeCode_Value" };

        [Fact]
        public void ModelBuildsWithTheMigrationsIndexNames()
        {
            // The EDMX is written into a StringWriter. The XmlWriter is disposed, and so flushed,
            // when the using scope ends, which is before the text is read below.
            var edmx = new StringWriter();
            using (var context = new MembershipContext())
            using (var writer = XmlWriter.Create(edmx))
                EdmxWriter.WriteEdmx(context, writer);
            // Index annotations appear in the EDMX as text of the form "Name: X,", and the
            // assertion depends on that format.
            foreach (var name in IndexNames)
                Assert.Contains("Name: " + name + ",", edmx.ToString());
        }

        [Fact]
        public void MigrationsScriptFromTheInitialDatabase()
        {
            // The scripting decorator returns the SQL as text instead of applying it, covering
            // every migration from the empty database up to and including UpgradeDomain.
            var script = new MigratorScriptingDecorator(new DbMigrator(new MigrationsConfiguration()))
                .ScriptUpdate(DbMigrator.InitialDatabase, "UpgradeDomain");
            // Skip(4) leaves the three attribute and auth-method value indexes, each of which must
            // be created in the Mbr schema.
            foreach (var name in IndexNames.Skip(4))
                Assert.Contains("CREATE INDEX [" + name + "] ON [Mbr].", script);
            // The script ends by writing the target migration's id into the history table.
            Assert.Contains("VALUES (N'202006192129328_UpgradeDomain'", script);
        }

        [Fact]
        public void DomainQueryBecomesSqlThroughTheView()
        {
            using (var context = new MembershipContext())
            {
                // In EF6, ToString on an unexecuted query returns its SQL, so no command reaches a
                // server.
                var sql = new RoleService(context).GetRolesByAppAndGlobals("MEMBERSHIP").ToString();
                Assert.Contains("FROM  [Mbr].[Role] AS [Extent1]", sql);
                // The application code reaches the SQL as a parameter, not as inlined text.
                Assert.Contains("[Extent2].[Code] = @p__linq__0", sql);
            }
        }

        [Fact]
        public void ViewAndRepositoriesSkipNullsAndPageFromOneOnlyWhenOrdered()
        {
            UnityBootstrapping.Initialize();
            var log = new StringWriter();
            // Trace output is captured by name. It is removed at the first line after the three
            // null calls so that later code does not write into the log.
            Trace.Listeners.Add(new TextWriterTraceListener(log, "EntityFrameworkTests"));
            using (var context = new MembershipContext())
            using (var older = new OlderContractContext())
            {
                var view = (EfDataView<Role, int>)context.GetView<Role, int>();
                var repository = new RepositoryAutoInc<UidType>(older);
                var olderRepository = new Repository<OlderContractEntity>(older);
                view.Add(null);
                repository.Remove((UidType)null);
                olderRepository.Add(null);
                Trace.Listeners.Remove("EntityFrameworkTests");
                Assert.Contains("You tried to add a null " + typeof(Role), log.ToString());
                Assert.Contains("You tried to remove a null " + typeof(UidType), log.ToString());
                Assert.Contains("You tried to add a null " + typeof(OlderContractEntity), log.ToString());
                // The null calls are logged and ignored, so neither context tracks any entry.
                Assert.Empty(context.ChangeTracker.Entries());
                Assert.Empty(older.ChangeTracker.Entries());

                // Paging with no ordering throws, and an empty array of orderings counts as none,
                // just like the null in the next two calls.
                Assert.Throws<Exception>(() => view.Query(1, 10, new IOrderByExpression<Role>[0], (ISpecification<Role>)null));
                Assert.Throws<Exception>(() => repository.Query(1, 10, null, (ISpecification<UidType>)null));
                Assert.Throws<Exception>(() => olderRepository.Query(1, 10, null, (ISpecification<OlderContractEntity>)null));

                // Pages start at one. Page 3 of size 20 skips (3-1)*20 = 40 rows, page 1 skips 0
                // and page 2 of size 5 skips 5.
                Assert.Contains("[row_number] > 40", view.Query(3, 20, new[] { new OrderByExpression<Role, string>(r => r.Code) }, (ISpecification<Role>)null).ToString());
                Assert.Contains("[row_number] > 0", repository.Query(1, 20, new[] { new OrderByExpression<UidType, string>(r => r.Code) }, (ISpecification<UidType>)null).ToString());
                Assert.Contains("[row_number] > 5", olderRepository.Query(2, 5, new[] { new OrderByExpression<OlderContractEntity, int>(r => r.Id) }, (ISpecification<OlderContractEntity>)null).ToString());
            }
        }

        [Fact]
        public void MigrationIsRefusedUnlessAllowed()
        {
            // Configure refuses with a plain Exception unless migration has been allowed.
            var ex = Assert.Throws<Exception>(() => new MembershipMigration().Configure());
            Assert.Equal("Migration database is not allowed.", ex.Message);
        }

        [Fact]
        public void ValidationFailureReachesTheCallerAsBusinessRules()
        {
            UnityBootstrapping.Initialize();
            using (var context = new MembershipContext())
            {
                // Null name and code give two report items. Sorting the "Code:Message" strings
                // descending puts "Name:" before "Code:", so the check does not depend on report
                // order.
                var ex = Assert.Throws<BusinessRulesException>(() => new ApplicationService(context).AddApplication(null, null, null));
                Assert.Equal(new[] { "Name:El [Nombre] es requerido.", "Code:El [Codigo] es requerido." },
                    ex.Report.Select(item => item.Code + ":" + item.Message).OrderByDescending(text => text));
                // A later save of the same context also throws BusinessRulesException, and
                // afterwards its change tracker holds no entries.
                Assert.Throws<BusinessRulesException>(() => context.ApplyChanges(true));
                Assert.Empty(context.ChangeTracker.Entries());
            }
        }
    }
}
