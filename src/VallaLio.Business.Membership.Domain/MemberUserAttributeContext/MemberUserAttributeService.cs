/*
 * Reads and creates member user attributes through the data context's view. Reads go straight to
 * the view by id, by code or for all rows. NewMemberUserAttribute builds an entity with a fresh
 * identity without storing it, and AddMemberUserAttribute adds that entity to the view and applies
 * the context's changes at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IDataContext = VallaLio.Seed.NLayer.Data.IDataContext;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.NLayer.Domain.Specification;

namespace VallaLio.Business.Membership.Domain.MemberUserAttributeContext
{
    public class MemberUserAttributeService
    {
        readonly IDataContext context;

        public MemberUserAttributeService(IDataContext context)
        {
            this.context = context;
        }

        IDataView<MemberUserAttribute, int> DataView
        {
            get { return GetDataView(context); }
        }

        public static IDataView<MemberUserAttribute, int> GetDataView
            (IDataContext context)
        {
            return context.GetView<MemberUserAttribute, int>();
        }

        public IEnumerable<MemberUserAttribute> GetAttributes()
        {
            return DataView.GetAll();
        }

        public MemberUserAttribute GetAttribute(int id)
        {
            return DataView.Get(id);
        }

        /// <summary>
        /// Returns the first attribute whose code matches ignoring case, or null when none does.
        /// </summary>
        public MemberUserAttribute GetAttribute(string code)
        {
            return
                DataView.Query(
                    attr => attr.Code.Equals(code, StringComparison.CurrentCultureIgnoreCase))
                    .FirstOrDefault();
        }
        public MemberUserAttribute NewMemberUserAttribute(string code,
            string name, string description)
        {
            var userAttribute = new MemberUserAttribute()
            {
                Code = code,
                Name = name,
                Description = description
            };

            // The identity is assigned before the entity reaches the view, so it is set even if
            // the entity is never added.
            userAttribute.GenerateNewIdentity();
            return userAttribute;
        }

        /// <summary>
        /// AddMemberUserAttribute does not call this check, so the add path itself does not reject
        /// an existing code.
        /// </summary>
        public bool ExistsMemberUserAttribute(string code)
        {
            return DataView.Query(
                attribute =>
                    attribute.Code.Equals(code, StringComparison.CurrentCultureIgnoreCase))
                .Any();
        }

        public MemberUserAttribute AddMemberUserAttribute(string code, 
            string name, string description)
        {
            var memberAttribute = this.NewMemberUserAttribute(code, name, description);

            DataView.Add(memberAttribute);
            context.ApplyChanges();
            return memberAttribute;
        }
    }
}
