/*
 * Unit tests for the framework pieces behind the membership services. They cover the Unity
 * container built from configuration and its scopes, the static factories set up by bootstrapping,
 * JSON serialization, adapter projections between entities and DTOs, and validation. They also
 * cover specifications, identities, expression helpers, code tables, uid and password helpers, and
 * the two UserDto extension helpers. Most tests work purely in memory; those that rely on the
 * adapter or the configured validator call UnityBootstrapping.Initialize first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.Code.Tables;
using VallaLio.Business.Membership.Domain.AuthMethodContext;
using VallaLio.Business.Membership.Domain.CodeValueContext;
using VallaLio.Business.Membership.Domain.MemberContext;
using VallaLio.Business.Membership.Domain.MemberUserAttributeContext;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Business.Membership.Helper;
using VallaLio.Business.Membership.RegisterUser.Dpo;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.Dependency;
using VallaLio.Seed.Dependency.Unity;
using VallaLio.Seed.ExceptionHandling;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.Application;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Seed.Serialize;
using VallaLio.Seed.Serialize.Json;
using VallaLio.Seed.ViewModel.Observable;
using Xunit;
using Annotations = System.ComponentModel.DataAnnotations.Validator;
using HelperExt = VallaLio.Business.Membership.Helper.UserDtoExtension;
using DtoExt = VallaLio.Business.Membership.Service.BaseDto.UserDtoExtension;

namespace VallaLio.Membership.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Anything the container cannot resolve must fail with AppException code
        /// ConfigurationNotExists, not with Unity's own exception.
        /// </summary>
        static void Refused(Func<object> resolve)
        {
            Assert.Equal("ConfigurationNotExists", Assert.Throws<AppException>(() => resolve()).Code);
        }

        [Fact]
        public void ContainerFromConfigResolvesByTypeAndNameAndRefusesTheRest()
        {
            // The container is filled from configuration, not by registrations in this test.
            IDiContainer container = new UnityDiContainerProvider().Create();
            Assert.IsType<JsonSerializerProvider>(container.Resolve<ISerializerProvider>());
            Assert.IsType<JsonSerializerProvider>(container.Resolve(typeof(ISerializerProvider)));
            Assert.IsType<LoginPasswordAuthMethod>(container.Resolve<IAuthMethodPluginService>("LoginPassword"));
            Assert.IsType<LoginPasswordAuthMethod>(container.Resolve(typeof(IAuthMethodPluginService), "LoginPassword"));
            // The plugin service has exactly one registration, which is named LoginPassword.
            Assert.IsType<LoginPasswordAuthMethod>(Assert.Single(container.ResolveAll<IAuthMethodPluginService>()));
            Assert.IsType<LoginPasswordAuthMethod>(Assert.Single(container.ResolveAll(typeof(IAuthMethodPluginService))));
            // ResolveAll of an unregistered type returns an empty sequence, while Resolve of the
            // same type is refused below.
            Assert.Empty(container.ResolveAll<IDisposable>());

            Refused(() => container.Resolve<IDisposable>());
            // The plugin is registered only under a name, so resolving by type alone is refused.
            Refused(() => container.Resolve(typeof(IAuthMethodPluginService)));
            // Facebook is a listed auth method code (see CodeTablesListTheirItems) but has no
            // registration, so it is refused.
            Refused(() => container.Resolve<IAuthMethodPluginService>("Facebook"));
            Refused(() => container.Resolve(typeof(IAuthMethodPluginService), "Facebook"));
        }

        [Fact]
        public void ScopeSeesItsParentsRegistrationsAndKeepsItsOwn()
        {
            IDiContainer root = new UnityDiContainerProvider().Create();
            IDiContainer scope = root.BeginScope();
            // A scope resolves through its parent's configured registrations.
            Assert.IsType<JsonSerializerProvider>(scope.Resolve(typeof(ISerializerProvider)));
            Assert.IsType<LoginPasswordAuthMethod>(scope.Resolve<IAuthMethodPluginService>("LoginPassword"));
            Assert.IsType<LoginPasswordAuthMethod>(Assert.Single(scope.ResolveAll<IAuthMethodPluginService>()));

            var serializer = new JsonSerializer();
            // An instance registered on the scope is returned as the same object and stays
            // invisible to the root.
            scope.RegisterInstance<ISerializer>(serializer);
            Assert.Same(serializer, scope.Resolve<ISerializer>());
            Assert.False(root.IsRegistered<ISerializer>());
        }

        [Fact]
        public void BootstrappingKeepsOneRootContainerAndSetsTheFactories()
        {
            UnityBootstrapping.Initialize();
            // RootContainer gives the same object on every read, while DiContainer() hands out a
            // different container.
            Assert.Same(DiContainerFactory.RootContainer, DiContainerFactory.RootContainer);
            Assert.NotSame(DiContainerFactory.RootContainer, DiContainerFactory.DiContainer());
            Assert.IsType<LoginPasswordAuthMethod>(DiContainerFactory.RootContainer.Resolve<IAuthMethodPluginService>("LoginPassword"));

            ISerializer serializer = SerializerFactory.CreateSerializer();
            Assert.IsType<JsonSerializer>(serializer);
            // Each CreateSerializer call builds a new serializer.
            Assert.NotSame(serializer, SerializerFactory.CreateSerializer());
        }

        [Fact]
        public void JsonKeepsSharedObjectsAsReferencesAndOmitsNulls()
        {
            var serializer = new JsonSerializerProvider().Create();
            var role = new RoleDto { Id = 7, Code = "R" };
            string json = serializer.SerializeObject(new[] { role, role });
            // The shared role is written once with "$id" and then as a "$ref". Code precedes Id in
            // the output, and Name and AppCode, left null, are omitted.
            Assert.Equal("[{\"$id\":\"1\",\"Code\":\"R\",\"Id\":7},{\"$ref\":\"1\"}]", json);

            RoleDto[] typed = serializer.DeserializeObject<RoleDto[]>(json);
            // Reading the text back rebuilds the references, so both slots hold one object.
            Assert.Same(typed[0], typed[1]);
            Assert.Equal("R", typed[1].Code);
            var byType = (RoleDto[])serializer.DeserializeObject(json, typeof(RoleDto[]));
            Assert.Same(byType[0], byType[1]);
            // Without a target type the result is a JArray that can be read by index and property
            // name.
            Assert.Equal("R", (string)((JArray)serializer.DeserializeObject(json))[0]["Code"]);
        }

        [Fact]
        public void ProjectionsCopyThroughTheAdapterAndRefuseTheOtherDirectionsMode()
        {
            UnityBootstrapping.Initialize();
            var entity = new UidType { Id = 3, Code = "Dni", Name = "DNI" };
            // Each projection mode works in one direction only: ManualUnidirectional for entity to
            // DTO and ManualBidirectional for DTO to entity.
            var dto = entity.ToDto<UidTypeDto>(AdaptMode.ManualUnidirectional);
            Assert.Equal(new object[] { 3, "Dni", "DNI" }, new object[] { dto.Id, dto.Code, dto.Name });
            Assert.Equal("Dni", dto.ToEntity<UidType>(AdaptMode.ManualBidirectional).Code);
            // Without a mode, collection projections work in both directions.
            Assert.Equal(3, new[] { entity }.ToDto<UidTypeDto>().Single().Id);
            Assert.Equal("DNI", new[] { dto }.ToEntity<UidType>().Single().Name);

            Assert.Throws<Exception>(() => entity.ToDto<UidTypeDto>(AdaptMode.ManualBidirectional));
            // The wrong mode is refused even for an empty array, so the mode is checked before any
            // element is copied.
            Assert.Throws<Exception>(() => new UidType[0].ToDto<UidTypeDto>(AdaptMode.ManualBidirectional));
            Assert.Throws<Exception>(() => dto.ToEntity<UidType>(AdaptMode.ManualUnidirectional));
            Assert.Throws<Exception>(() => new[] { dto }.ToEntity<UidType>(AdaptMode.ManualUnidirectional));
        }

        [Fact]
        public void DataAnnotationsAndEmailValidCheckEntitiesAndViewModels()
        {
            var member = new Member { FirstName = "Ana", LastName = "Ruiz", Email = "ana@", UidCode = "Dni", UidSerie = "1" };
            var results = new List<ValidationResult>();
            // With all properties validated, the single error is the email's, so the other members
            // pass.
            Assert.False(Annotations.TryValidateObject(member, new ValidationContext(member), results, true));
            Assert.Equal("El [Email] no es válido.", Assert.Single(results).ErrorMessage);
            member.Email = "ana@example.com";
            // A null results list is accepted when only the outcome matters.
            Assert.True(Annotations.TryValidateObject(member, new ValidationContext(member), null, true));

            var dpo = new UserDpo { UserName = "ana", FirstName = "Ana", LastName = "Ruiz", UidSerie = "1", Email = "ana" };
            Assert.False(dpo.IsValid);
            // An invalid email fails IsValid, while a null email passes and a null first name
            // fails.
            dpo.Email = null;
            Assert.True(dpo.IsValid);
            dpo.FirstName = null;
            Assert.False(dpo.IsValid);
        }

        [Fact]
        public void BusinessRulesExceptionTakesItsReportFromTheConfiguredValidator()
        {
            UnityBootstrapping.Initialize();
            // The configured validator builds the report from the inner exception, giving its
            // message and its type name as the item's code.
            var report = new BusinessRulesException(new DataException("save failed", new InvalidOperationException("duplicate key"))).Report;
            var item = Assert.Single(report);
            Assert.Equal(new[] { "duplicate key", "InvalidOperationException" }, new[] { item.Message, item.Code });
        }

        [Fact]
        public void SpecificationsAndIdentities()
        {
            var spec = new DirectSpecification<UidType>(u => u.Code == "Dni");
            // SatisfiedBy returns an expression tree, so it is compiled before being applied to an
            // entity.
            Assert.True(spec.SatisfiedBy().Compile()(new UidType { Code = "Dni" }));
            Assert.False(spec.SatisfiedBy().Compile()(new UidType { Code = "Cuit" }));

            var member = new Member();
            member.GenerateNewIdentity();
            // A Guid-keyed entity gets a valid id from GenerateNewIdentity, and Key mirrors Id.
            Assert.True(Entity<Guid>.IsValidId(member.Id));
            Assert.Equal(member.Id, member.Key);
            var uidType = new UidType();
            uidType.GenerateNewIdentity();
            // For an int-keyed entity the same call does not yield a valid id.
            Assert.False(Entity<int>.IsValidId(uidType.Id));
        }

        [Fact]
        public void MemberNamesFromExpressions()
        {
            var dto = new UidTypeDto();
            Assert.Equal("Code", PropHelper.Name(() => dto.Code));
            // Boxing Id to object adds a conversion node to the expression, and the helper still
            // returns the member name.
            Assert.Equal("Id", PropHelper.Name<object>(() => dto.Id));
            Assert.Equal("Code", MemberHelper.Name(() => dto.Code));
            Assert.Equal("Id", MemberHelper.Name<UidTypeDto>(x => x.Id));
        }

        [Fact]
        public void CodeTablesListTheirItems()
        {
            // Values lists the codes in their declared order.
            Assert.Equal(new[] { "Dni", "Other", "Cuit", "Passport" }, CodeConst.UidType.Values().Select(c => c.Code));
            Assert.Equal(new[] { "LoginPassword", "Facebook", "Apple", "Briredex" }, CodeConst.AuthMethod.Values().Select(c => c.Code));
            Assert.Equal(10, CodeConst.AuthAttribute.Values().Count());
            Assert.Equal("VallaLio.Business.Membership.SysAdmin", new RoleTable().BusinessMembershipSysAdmin.Code);
            // The only application value is the same instance as the Membership field.
            Assert.Same(CodeConst.Application.Membership, CodeConst.Application.Values().Single());

            Assert.Equal("Nombre de usuario", AttributeCode.Util.GetNameFromCode(AttributeCode.Code.UserName));
            // Names are looked up from the lowercase string code.
            Assert.Equal("Clave encriptada", AttributeCode.Util.GetNameFromStringCode("cryptopass"));
            Assert.Equal(AttributeCode.Code.Undefined, AttributeCode.Util.GetCode("Unknown"));
            // GetCode ignores case.
            Assert.Equal(AuthMethodCode.Code.LoginPassword, AuthMethodCode.Util.GetCode("loginpassword"));
            Assert.Equal("LoginPassword", AuthMethodCode.Util.GetStringCodeFromName("LOGIN Y PASSWORD"));
            // Lookup by display name ignores case. A value that is only a code, not a name, falls
            // back to "Undefined".
            Assert.Equal("Undefined", AuthMethodCode.Util.GetStringCodeFromName("Facebook"));
            // A dictionary holding only the Undefined entry is refused with AppException.
            Assert.Throws<AppException>(() => new UtilityCode<AuthMethodCode.Code>(new Dictionary<AuthMethodCode.Code, string> { { AuthMethodCode.Code.Undefined, "Undefined" } }));
        }

        [Fact]
        public void UidsAndPasswordHashes()
        {
            // A uid is written as code, "::", then serie.
            Assert.Equal("Dni::123", UidHelper.Encode("Dni", "123"));
            // Decode splits at the first "::", and the rest, later separators included, becomes
            // the serie.
            UidHelper.Decode("Dni::12::3", out var code, out var serie);
            Assert.Equal(new[] { "Dni", "12::3" }, new[] { code, serie });
            // An empty code before the separator yields null for both parts.
            UidHelper.Decode("::123", out code, out serie);
            Assert.Equal(new string[] { null, null }, new[] { code, serie });

            // The hash ignores the case of the user name but not of the password, and does not
            // carry the password as plain text.
            string hash = UserHelper.GetCryptoPass("Ana", "secret");
            Assert.Equal(hash, UserHelper.GetCryptoPass("ANA", "secret"));
            Assert.NotEqual(hash, UserHelper.GetCryptoPass("Bob", "secret"));
            Assert.NotEqual(hash, UserHelper.GetCryptoPass("Ana", "Secret"));
            Assert.DoesNotContain("secret", hash);

            // CryptoHelper takes the password first and the user name second, the reverse of
            // UserHelper, and also ignores the user name's case.
            string key = CryptoHelper.GetCryptoPass("secret", "Ana");
            Assert.Equal(key, CryptoHelper.GetCryptoPass("secret", "aNA"));
            Assert.NotEqual(key, CryptoHelper.GetCryptoPass("secret", "Bob"));
            // Omitting the key name gives the same key as passing "Public-Key".
            Assert.Equal(CryptoHelper.GetCryptoKey("k"), CryptoHelper.GetCryptoKey("k", "Public-Key"));
            Assert.NotEqual(CryptoHelper.GetCryptoKey("k"), CryptoHelper.GetCryptoKey("k", "other"));
        }

        [Fact]
        public void ServiceUserDtoExtensionKeepsOneEntryPerKey()
        {
            var user = new UserDto { FirstName = "Ana", LastName = "Ruiz", UidCode = "Dni", UidSerie = "1" };
            DtoExt.IncludeAuthAttribute(user, new[]
            {
                new AuthAttributeDto { AuthMethodCode = "LoginPassword", AttributeCode = "UserName", Value = "ana" },
                new AuthAttributeDto { AuthMethodCode = "Facebook", AttributeCode = "FacebookKey", Value = "k" }
            });
            // Set matches the method and attribute codes without regard to case and replaces the
            // value, so the count stays at 2.
            DtoExt.SetAuthAttributeValue(user, "loginpassword", "username", "ana2");
            Assert.Equal(2, user.AuthAttribute.Count);
            Assert.Equal("ana2", DtoExt.GetAuthAttributeValue(user, "LOGINPASSWORD", "UserName"));
            // Removing by method code drops every attribute of that method.
            DtoExt.RemoveAllAuthAttributeValue(user, "facebook");
            Assert.Null(DtoExt.GetAuthAttributeValue(user, "Facebook", "FacebookKey"));
            Assert.Single(user.AuthAttribute);

            // Entries with ApplyToUser false and those set without the flag are kept apart. The
            // false call replaces "1" with "2", while the flagless call adds "3", which is listed
            // first.
            DtoExt.IncludeAttribute(user, new[] { new AttributeValueDto { AttributeCode = "Phone", Value = "1", ApplyToUser = false } });
            DtoExt.SetAttributeValue(user, "phone", "2", false);
            DtoExt.SetAttributeValue(user, "PHONE", "3");
            Assert.Equal(new[] { "3", "2" }, user.Attributes.Select(a => a.Value));
            // Get returns the flagless entry over the false one.
            Assert.Equal("3", DtoExt.GetAttributeValue(user, "Phone"));

            // Including roles merges them without duplicates, and InRol ignores case.
            DtoExt.IncludeRole(user, new[] { "A", "B" });
            DtoExt.IncludeRole(user, new[] { "B", "C" });
            Assert.Equal(new[] { "A", "B", "C" }, user.Roles);
            Assert.True(DtoExt.InRol(user, "c"));
            // The uid joins code and serie with "::", and the full name is "Last, First".
            Assert.Equal(new[] { "Dni::1", "Ruiz, Ana" }, new[] { DtoExt.GetUid(user), DtoExt.GetFullName(user) });
        }

        [Fact]
        public void HelperUserDtoExtensionPrefersTheUsersOwnAttribute()
        {
            var user = new UserDto { FirstName = "Ana", LastName = "Ruiz", UidCode = "Dni", UidSerie = "1" };
            // In this helper IncludeAttribute adds a second entry even when the code differs only
            // in case, and Get then returns the included value.
            HelperExt.SetAttributeValue(user, "Phone", "member", false);
            Assert.Equal("member", HelperExt.GetAttributeValue(user, "phone"));
            HelperExt.IncludeAttribute(user, new[] { new AttributeDto { AttributeCode = "PHONE", Value = "user", ApplyToUser = false } });
            Assert.Equal(2, user.Attributes.Count);
            Assert.Equal("user", HelperExt.GetAttributeValue(user, "phone"));

            HelperExt.IncludeAuthAttribute(user, new[] { new AuthAttributeDto { AuthMethodCode = "LoginPassword", AttributeCode = "UserName", Value = "ana" } });
            // The auth value is replaced in place, matched without regard to case.
            HelperExt.SetAuthAttributeValue(user, "LOGINPASSWORD", "USERNAME", "ana2");
            Assert.Equal("ana2", HelperExt.GetAuthAttributeValue(user, "loginpassword", "username"));
            Assert.Single(user.AuthAttribute);

            HelperExt.IncludeRole(user, new[] { "A" });
            // Role merging here is case-sensitive: "A" is not repeated but "a" is added, and InRol
            // finds no role outside the list.
            HelperExt.IncludeRole(user, new[] { "A", "a" });
            Assert.Equal(new[] { "A", "a" }, user.Roles);
            Assert.False(HelperExt.InRol(user, "B"));
            Assert.Equal(new[] { "Dni::1", "Ruiz, Ana" }, new[] { HelperExt.GetUid(user), HelperExt.GetFullName(user) });
        }

        [Fact]
        public void UserInfoAttributesAndAuthValues()
        {
            var info = new UserInfo { UidCode = "Dni", UidSerie = "1", Roles = { "Admin" } };
            // The false entry and the flagless entry are separate. The second flagless set
            // replaces "user" with "user2", which Get prefers to "member".
            info.SetAttributeValue("Phone", "member", false);
            Assert.Equal("member", info.GetAttributeValue("PHONE"));
            info.SetAttributeValue("phone", "user");
            info.SetAttributeValue("PHONE", "user2");
            Assert.Equal(2, info.Attributes.Count);
            Assert.Equal("user2", info.GetAttributeValue("Phone"));
            Assert.True(info.InRol("admin"));
            Assert.Equal("Dni::1", info.Uid);

            // Getting a value under a missing auth method gives null, but setting one throws
            // NotValidMethod, so the method entry must exist first.
            Assert.Null(info.GetAuthValue("LoginPassword", "UserName"));
            var ex = Assert.Throws<AppException>(() => info.SetAuthValue("LoginPassword", "UserName", "ana"));
            Assert.Equal("NotValidMethod", ex.Code);
            info.AuthMethods.Add(new AuthMethodData { AuthMethodCode = "LoginPassword", AuthData = new List<CodeValue>() });
            // The first set adds the attribute and the second replaces it, both matched without
            // regard to case, leaving one entry.
            info.SetAuthValue("loginpassword", "UserName", "ana");
            info.SetAuthValue("LoginPassword", "USERNAME", "ana2");
            Assert.Equal("ana2", info.GetAuthValue("LOGINPASSWORD", "username"));
            Assert.Null(info.GetAuthValue("LoginPassword", "Password"));
            Assert.Single(info.AuthMethods.Single().AuthData);
        }
    }
}
