/*
 * Seeds the membership database with fixed starting data whenever Entity Framework recreates it
 * because the model changed. Configure registers this instance as the initializer for
 * MembershipContext, and Entity Framework later calls Seed on the fresh database. Seed builds two
 * applications, five roles, one login-and-password auth method with its two attributes, three
 * members and three users as in-memory object graphs that point at one another. It then queues
 * them in a fixed order through AddNewRecord and AddNewMember, each of which calls
 * GenerateNewIdentity before adding, and writes everything with one SaveChanges call at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using VallaLio.Business.Membership.Data.Context;
using VallaLio.Business.Membership.Domain;
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.AuthMethodAttributeContext;
using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Domain.SessionContext;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Business.Membership.Helper;
using VallaLio.Seed.NLayer.Domain;

namespace VallaLio.Business.Membership.Data.Initializer
{
    /// <summary>
    /// Deriving from DropCreateDatabaseIfModelChanges means an existing database is dropped and
    /// rebuilt when the model no longer matches it, so any data saved there is lost and replaced by
    /// what Seed adds.
    /// </summary>
    public class MembershipInitializer : DropCreateDatabaseIfModelChanges<MembershipContext>, IDataInitializer
    {
        /// <summary>
        /// Must run before the first MembershipContext is used, because the initializer is applied
        /// when the context first touches the database.
        /// </summary>
        public void Configure()
        {
            Database.SetInitializer(this);
        }

        /// <summary>
        /// Runs only right after the database is created, so it assumes empty tables and does no
        /// checks for duplicate codes.
        /// </summary>
        protected override void Seed(MembershipContext context)
        {
            base.Seed(context);

            // Runs before any entity is queued, so the data below is written after it.
            context.GenerateIndexes();

            // Applications are built first because roles and users below hold references to these
            // same instances rather than to codes or ids.
            var applicationMemberShip = new Application
            {
                Code = "VallaLio.Business.Membership",
                Name = "Aplicatión Membership",
                Description = @"Aplicación Membership, la base de seguridad para otras aplicaciones."
            };

            var applicationTest = new Application
            {
                Code = "VallaLio.Business.ApplicationTest",
                Name = "Aplicatión de Testeo",
                Description = "Aplicación Testeo, la base de seguridad para otras aplicaciones."
            };

            // Both applications are registered through this list, including the test application,
            // which is referenced only by roles.
            var listApplications = new List<Application>
                                       {
                                           applicationMemberShip,
                                           applicationTest
                                       };

            // Has no Application, unlike the other roles, and is the only role given to members
            // through MemberRole.
            var roleITDeveloper = new Role
            {
                Code = "VallaLio.IT.Developer",
                Name = "Desarrollador de sistemas",
            };

            // Held in its own variable because every seeded user below gets this role through
            // UserRole.
            var roleMemberShipAdmin = new Role
            {
                Application = applicationMemberShip,
                Code = "VallaLio.Business.Membership.Administrator",
                Name = "Administrador de la Membership",
            };

            // Five roles in all: the two variables above plus an operator role for the membership
            // application and an administrator and operator pair for the test application.
            var listRoles = new List<Role>
                                {
                                    roleITDeveloper,
                                    roleMemberShipAdmin,

                                    new Role
                                    {
                                        Application = applicationMemberShip,
                                        Code = "VallaLio.Business.Membership.Operator",
                                        Name = "Operator de la Membership",
                                    },

                                    new Role
                                    {
                                        Application = applicationTest,
                                        Code = "VallaLio.Business.ApplicationTest.Administrator", 
                                        Name = "Administrator de la ApplicationTest",
                                    },

                                    new Role
                                    {
                                        Application = applicationTest,
                                        Code = "VallaLio.Business.ApplicationTest.Operator", 
                                        Name = "Operator de la ApplicationTest",
                                    },

                                };


            // The only auth method seeded, so every stored credential below belongs to it through
            // its attributes.
            var authMethodLoginPassword = new AuthMethod
            {
                Code = "LoginPassword",
                Name = "Autenticación por UserName y Password",
                Description = "Autenticación por UserName y Password, ambos son requeridos.",
            };


            var listAuthMethod = new List<AuthMethod>
                                     {
                                         authMethodLoginPassword
                                     };

            // The attribute entries carry the Method reference, so the link from attribute to
            // method is set on this side.
            var authMethodAttributeUserName = new AuthMethodAttribute
            {
                Code = "UserName",
                Name = "Nombre de usuario",
                Description = "Nombre de usuario. String.",
                Method = authMethodLoginPassword
            };

            // The code CryptoPass is the attribute that members' password values point to.
            var authMethodAttributePassword = new AuthMethodAttribute
            {
                Code = "CryptoPass",
                Name = "Password encriptada",
                Description = "Password encriptada. String.",
                Method = authMethodLoginPassword
            };

            var listAuthMethodAttribute = new List<AuthMethodAttribute>
                                              {
                                                  authMethodAttributeUserName,
                                                  authMethodAttributePassword
                                              };

            // Each of the three members repeats this shape: a new random Guid string as
            // PersonalId, so the value differs on every rebuild, one MemberRole for the developer
            // role, and two AuthMethodValue entries, one per attribute.
            var memberPablo = new Member
                                      {
                                          FirstName = "Pablo",
                                          LastName = "Ruiz",
                                          Email = "pruiz@mail.example",
                                          PersonalId = Guid.NewGuid().ToString(),
                                          Roles = new Collection<MemberRole> { new MemberRole { Role = roleITDeveloper } },
                                          AuthValues = new List<AuthMethodValue>
                                                           {
                                                               new AuthMethodValue
                                                                   {
                                                                       // The login value and the password value are told
                                                                       // apart only by which attribute instance they
                                                                       // reference.
                                                                       Attribute = authMethodAttributeUserName,
                                                                       Value = "PRuiz"
                                                                   },
                                                               new AuthMethodValue
                                                                   {
                                                                       Attribute = authMethodAttributePassword,
                                                                       Value =
                                                                           CryptoHelper.GetCryptoPass("PRuiz",
                                                                                                      "PRuiz")
                                                                   },
                                                           },
                                          CreateDate = DateTimeOffset.Now
                                      };

            // Like the first member, the stored password is the result of
            // CryptoHelper.GetCryptoPass given the login name as both arguments, not the literal
            // text.
            var memberLuis = new Member
                                  {
                                      FirstName = "Luis",
                                      LastName = "Moreno",
                                      Email = "lmoreno@mail.example",
                                      PersonalId = Guid.NewGuid().ToString(),
                                      Roles = new Collection<MemberRole> { new MemberRole { Role = roleITDeveloper } },
                                      AuthValues = new List<AuthMethodValue>
                                                       {
                                                           new AuthMethodValue
                                                               {
                                                                   Attribute = authMethodAttributeUserName,
                                                                   Value = "LMoreno"
                                                               },
                                                           new AuthMethodValue
                                                               {
                                                                   Attribute = authMethodAttributePassword,
                                                                   Value =
                                                                       CryptoHelper.GetCryptoPass("LMoreno",
                                                                                                  "LMoreno")
                                                               },
                                                       },
                                      CreateDate = DateTimeOffset.Now
                                  };

            // The first name holds two words, so code that splits names should not assume a single
            // token.
            var memberLaura = new Member
            {
                FirstName = "Laura Elena",
                LastName = "Díaz",
                Email = "ldiaz@mail.example",
                PersonalId = Guid.NewGuid().ToString(),
                Roles = new Collection<MemberRole> { new MemberRole { Role = roleITDeveloper } },
                AuthValues = new List<AuthMethodValue>
                                                       {
                                                           new AuthMethodValue
                                                               {
                                                                   Attribute = authMethodAttributeUserName,
                                                                   Value = "LDiaz"
                                                               },
                                                           new AuthMethodValue
                                                               {
                                                                   Attribute = authMethodAttributePassword,
                                                                   Value =
                                                                       CryptoHelper.GetCryptoPass("LDiaz",
                                                                                                  "LDiaz")
                                                               },
                                                       },
                CreateDate = DateTimeOffset.Now
            };

            // The order here sets the order in which members and their auth values are queued,
            // which differs from the order the members were built.
            var listMembers = new List<Member>
                                  {
                                      memberLuis,
                                      memberLaura,
                                      memberPablo
                                  };

            // Three users, all in the membership application with the administrator role, each
            // tied to one member, so every member has exactly one user.
            var listUsers = new List<User>
                                {
                                    new User
                                        {
                                            // ApprovedDate is filled at creation, so these users
                                            // start out approved; each DateTimeOffset.Now is read
                                            // on its own, so the two dates may differ by a few
                                            // ticks.
                                            Application = applicationMemberShip,
                                            ApprovedDate = DateTimeOffset.Now,
                                            CreateDate = DateTimeOffset.Now,
                                            Roles =
                                                new Collection<UserRole>
                                                    {new UserRole {Role = roleMemberShipAdmin}},
                                            Member = memberLuis
                                        },
                                    new User
                                        {
                                            Application = applicationMemberShip,
                                            ApprovedDate = DateTimeOffset.Now,
                                            CreateDate = DateTimeOffset.Now,
                                            Roles =
                                                new Collection<UserRole>
                                                    {new UserRole {Role = roleMemberShipAdmin}},
                                            Member = memberPablo
                                        },
                                    new User
                                        {
                                            Application = applicationMemberShip,
                                            ApprovedDate = DateTimeOffset.Now,
                                            CreateDate = DateTimeOffset.Now,
                                            Roles =
                                                new Collection<UserRole>
                                                    {new UserRole {Role = roleMemberShipAdmin}},
                                            Member = memberLaura
                                        },
                                };


            // Parent records are queued before the records that refer to them: applications, then
            // auth methods, then attributes, then members with their values.
            listApplications.ForEach(d => AddNewRecord(context.Applications, d));
            listAuthMethod.ForEach(d => AddNewRecord(context.AuthMethods, d));
            listAuthMethodAttribute.ForEach(d => AddNewRecord(context.AuthMethodAttributes, d));
            // Members go through AddNewMember so their AuthMethodValue entries are queued as well;
            // MemberRole and UserRole links are never passed to AddNewRecord and are reached only
            // through the Roles collections.
            listMembers.ForEach(d => AddNewMember(d, context));


            // Users come after members because each user's Member points at one of the members
            // queued above.
            listUsers.ForEach(d => AddNewRecord(context.Users, d));


            // Roles are queued last, after the members and users whose role links already point at
            // them.
            listRoles.ForEach(r => AddNewRecord(context.Roles, r));

            // The only save, so if it throws, none of the queued records are written.
            context.SaveChanges();
        }

        #region Private Methods



        /// <summary>
        /// Shared path for every queued entity: GenerateNewIdentity runs before the record joins
        /// the set, and the EntityBase constraint is what makes that call possible for any T.
        /// </summary>
        static void AddNewRecord<T>(IDbSet<T> set, T record) where T : EntityBase
        {
            record.GenerateNewIdentity();
            set.Add(record);
        }

        /// <summary>
        /// Adds each of the member's AuthMethodValue entries through AddNewRecord and then the
        /// member itself, so every value is given an identity too; the member's Roles collection
        /// gets no such step.
        /// </summary>
        static void AddNewMember(Member record, MembershipContext context)
        {
            // AuthValues must not be null here, which holds for the three seeded members since
            // each sets it with two entries.
            foreach (var auth in record.AuthValues)
            {
                AddNewRecord(context.AuthMethodValues, auth);
            }
            AddNewRecord(context.Members, record);
        }

        #endregion
    }
}
