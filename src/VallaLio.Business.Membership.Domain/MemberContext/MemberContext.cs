/*
 * Defines the Member entity and the service that looks up, fills and stores members. A member is
 * found by id or by its uid code plus serie. Filling a member from a UserDto first rejects a uid
 * pair already used by another member. It then copies the fields, reconciles global roles, and
 * syncs attribute values by code. AddMember builds a member, adds it and applies changes on the
 * shared data context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using VallaLio.Business.Membership.Domain.ApplicationContext;
using VallaLio.Business.Membership.Domain.Helper;
using VallaLio.Business.Membership.Domain.RoleContext;
using VallaLio.Business.Membership.Resources;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Seed.NLayer.Data;
using IDataContext = VallaLio.Seed.NLayer.Data.IDataContext;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Seed.Validator;
using VallaLio.Seed.Validator.DataAnnotations;

namespace VallaLio.Business.Membership.Domain.MemberContext {
    /// <summary>
    /// Person record identified by a Guid, with a required, length-limited email and uid pair and
    /// links to roles and attribute values.
    /// </summary>
    public class Member : EntityGuid {
        /// <summary>
        /// Roles starts as an empty set; AttributeValues is not set here, so it stays null until
        /// assigned.
        /// </summary>
        public Member() { Roles = new HashSet<Role>(); }

        [Required(ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "MemberFirstNameRequired")]
        public String FirstName { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "MemberLastNameRequired")]
        public String LastName { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "MemberEmailRequired")]
        [StringLength(200, ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "MemberEmailStringLength")]
        [EmailValid(ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "MemberEmailEmailValid")]
        public String Email { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "UidSerieRequired")]
        [StringLength(100, ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "UidSerieStringLength")]
        public String UidSerie { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "UidCodeRequired")]
        [StringLength(50, ErrorMessageResourceType = typeof(ValidationMsg), ErrorMessageResourceName = "UidCodeStringLength")]
        public String UidCode { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public virtual ICollection<Role> Roles { get; set; }

        public virtual ICollection<MemberAttributeValue> AttributeValues { get; set; }
    }

    /// <summary>
    /// All reads and writes go through the one IDataContext given to it, which is also passed to
    /// the RoleService it creates.
    /// </summary>
    public class MemberService {
        private readonly IDataContext context;

        public MemberService(IDataContext context) { this.context = context; }

        private IDataView<Member, Guid> Member { get { return context.GetView<Member, Guid>(); } }

        private IDataView<MemberAttributeValue, int> MemberAttributeValue { get { return context.GetView<MemberAttributeValue, int>(); } }

        public IEnumerable<UidType> QueryUidType() { return context.GetView<UidType, int>().GetAll(); }

        public Member GetMember(Guid id) { return Member.Get(id); }

        /// <summary>
        /// Returns null when no member has this uid code and serie; the comparison ignores case.
        /// </summary>
        public Member GetMember(String uidCode, String uidSerie) {
            Member member = null;
            ISpecification<Member> spec = MemberByUid(uidCode, uidSerie);
            if (spec != null) { member = Member.Query(spec).FirstOrDefault(); }
            return member;
        }

        public IEnumerable<Member> QueryMember(ISpecification<Member> spec) { return Member.Query(spec); }

        /// <summary>
        /// Validates, then copies userInfo onto member; nothing is changed when the uid check
        /// fails.
        /// </summary>
        public void ApplyMemberValue(Member member, UserDto userInfo) {
            List<InvalidItem> invalidItems = new List<InvalidItem>();
            // A uid pair counts as taken only when it belongs to a member with another Id, so
            // saving a member with its own uid passes.
            if (Member.Query(MemberByUidCodeSerie(userInfo.UidCode, userInfo.UidSerie)).Any(m => m.Id != member.Id)) { invalidItems.Add(new InvalidItem("El [Id personal] ya esta usado.", "DuplicateUid")); }
            // Errors are collected into a list and thrown together as one BusinessRulesException.
            if (invalidItems.Any()) { throw new BusinessRulesException(invalidItems); }

            member.FirstName = userInfo.FirstName;
            member.LastName = userInfo.LastName;
            member.Email = userInfo.Email;
            member.UidCode = userInfo.UidCode;
            member.UidSerie = userInfo.UidSerie;

            RoleService roleService = new RoleService(context);
            // Only roles with no application are in scope, so roles tied to an application stay on
            // the member untouched.
            Role[] globalRoles = roleService.GetRolesNoApp().ToArray();
            RoleEntityHelper.ApplyRoles(member.Roles, globalRoles, userInfo.Roles);

            // Only attributes with ApplyToUser false are kept on the member.
            ApplyAttributeValue(member.AttributeValues, userInfo.Attributes.Where(attr => attr.ApplyToUser == false).ToArray());
        }

        public Member NewMember(UserDto userDto) {
            // Both collections are created here, so ApplyMemberValue can work on them without null
            // checks.
            Member member = new Member { CreatedDate = DateTimeOffset.UtcNow, Roles = new Collection<Role>(), AttributeValues = new Collection<MemberAttributeValue>() };
            // The identity is generated before the uid check, which compares existing members
            // against member.Id.
            member.GenerateNewIdentity();
            ApplyMemberValue(member, userDto);
            return member;
        }

        /// <summary>
        /// Unlike NewMember, this stores the member and applies changes at once; a uid clash throws
        /// before anything is added.
        /// </summary>
        public Member AddMember(UserDto userDto) {
            Member member = NewMember(userDto);
            Member.Add(member);
            context.ApplyChanges();
            return member;
        }

        private static ISpecification<Member> MemberByUid(String uidCode, string uidSerie) { return MemberByUidCodeSerie(uidCode, uidSerie); }

        /// <summary>
        /// Matches both code and serie with case ignored.
        /// </summary>
        private static ISpecification<Member> MemberByUidCodeSerie(String code, String serie) { return new DirectSpecification<Member>(m => m.UidCode.Equals(code, StringComparison.InvariantCultureIgnoreCase) && m.UidSerie.Equals(serie, StringComparison.InvariantCultureIgnoreCase)); }

        #region Privated methods

        /// <summary>
        /// Syncs attribute values by code. It removes codes no longer present, overwrites values of
        /// codes still present, and appends new codes. For example, held {color=red, size=M} and
        /// wanted {size=L, weight=5} removes color, sets size to L and adds weight=5.
        /// </summary>
        private void ApplyAttributeValue(ICollection<MemberAttributeValue> attributeValues, ICollection<AttributeValueDto> attributeInfoToApply) {
            List<String> attributesToRemove = attributeValues.Select(attrib => attrib.AttributeCode).
                                                              Except(attributeInfoToApply.Select(attrInfo => attrInfo.AttributeCode)).
                                                              ToList();

            // Codes that are new are mapped back to their first matching DTO, so duplicate codes
            // in the input add one value.
            List<AttributeValueDto> attributesToAdd = attributeInfoToApply.Select(attrInfo => attrInfo.AttributeCode).
                                                                           Except(attributeValues.Select(attrib => attrib.AttributeCode)).
                                                                           Select(code => attributeInfoToApply.FirstOrDefault(attrInfo => attrInfo.AttributeCode.Equals(code, StringComparison.InvariantCultureIgnoreCase))).
                                                                           ToList();

            attributesToRemove.ForEach(code => {
                // Removal goes through the MemberAttributeValue data view rather than the
                // collection itself.
                MemberAttributeValue.Remove(attributeValues.FirstOrDefault(attrib => attrib.AttributeCode.Equals(code, StringComparison.InvariantCultureIgnoreCase)));
            });

            // Loops over a copy of the list; removed codes find no DTO and are skipped.
            attributeValues.ToList().ForEach(attrib => {
                AttributeValueDto attrInfo = attributeInfoToApply.FirstOrDefault(ainfo => ainfo.AttributeCode.Equals(attrib.AttributeCode, StringComparison.InvariantCultureIgnoreCase));
                if (attrInfo != null) { attrib.Value = attrInfo.Value; }
            });

            // Added after the update loop, so new values are created with the DTO value and are
            // not revisited.
            attributesToAdd.ForEach(attrInfo => { attributeValues.Add(new MemberAttributeValue { Value = attrInfo.Value, AttributeCode = attrInfo.AttributeCode }); });
        }

        #endregion
    }
}
