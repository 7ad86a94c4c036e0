/*
 * Reconciles a role collection in place with a wanted list of role codes, limited to a scope of
 * roles. It computes which codes to drop and which to add, then edits the collection. Roles
 * outside the scope are left alone, so one scope's roles can be updated without disturbing others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Domain.RoleContext;

namespace VallaLio.Business.Membership.Domain.Helper {
    internal static class RoleEntityHelper {
        public static void ApplyRoles(ICollection<Role> roles, ICollection<Role> rolesScope, ICollection<String> rolesToApply) {
            // Codes held now, not wanted, and inside the scope; for example held {A,B,X}, scope
            // {A,B,C}, wanted {B,C} gives remove {A}, keeping X because it is out of scope.
            List<String> rolesToRemove = roles.Select(role => role.Code).
                                               Except(rolesToApply).
                                               Intersect(rolesScope.Select(role => role.Code)).
                                               ToList();

            // Wanted codes that exist in the scope and are not yet held; the example above gives
            // add {C}, leaving {B,X,C}.
            List<String> rolesToAdd = rolesToApply.Intersect(rolesScope.Select(role => role.Code)).
                                                   Except(roles.Select(role => role.Code)).
                                                   ToList();

            rolesToRemove.ForEach(code => { roles.Remove(roles.FirstOrDefault(role => role.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase))); });
            // Added entries are the Role objects taken from rolesScope, not new instances.
            rolesToAdd.ForEach(code => { roles.Add(rolesScope.FirstOrDefault(role => role.Code.Equals(code, StringComparison.InvariantCultureIgnoreCase))); });
        }
    }
}
