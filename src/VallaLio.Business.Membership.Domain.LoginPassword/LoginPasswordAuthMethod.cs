/*
 * Authenticates and registers users by a login and password, which are kept as AuthMethodValue
 * entries on each User. AuthUser and GetUser both pull the UserName and Password attributes out of
 * the incoming DTOs with ExtractParams. They then find the owner through UserByUserName and, when
 * a password is present, compare GetCryptoPass of the login and password with the stored
 * CryptoPass value. ApplyAuthMethod checks the same attributes and then adds or overwrites the
 * user's UserName and CryptoPass entries. Each rejection is raised as a BusinessRulesException
 * that carries a message and a code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Code;
using VallaLio.Business.Membership.Domain.UserContext;
using VallaLio.Business.Membership.Helper;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Seed.Validator;

namespace VallaLio.Business.Membership.Domain.AuthMethodContext
{
    /// <summary>
    /// Holds no state, so every call works only on the attributes, user and context it is given.
    /// </summary>
    public class LoginPasswordAuthMethod : IAuthMethodPluginService
    {
        /* Proceso invocado por las Autenticaciones */
        public User AuthUser(ICollection<AuthAttributeDto> authAttributeData, IDataContext context)
        {
            AuthAttributeDto login, pass;
            ExtractParams(authAttributeData, out login, out pass);

            // Checked before the user lookup, so a missing password is reported as InvalidPassword
            // even when the login is unknown.
            if (pass == null) throw new BusinessRulesException("El password no es válido.", "InvalidPassword");

            var user = UserByUserName(login.Value, context);
            if (user == null) throw new BusinessRulesException("No existe el usuario.", "InvalidUserName");

            // A user without a CryptoPass entry cannot log in this way and gets the same
            // InvalidPassword code as a wrong password.
            var storedPass =
                user.AuthValues.FirstOrDefault(
                    d => d.AttributeCode.Equals(CodeConst.AuthAttribute.CryptoPass.Code));

            if (storedPass == null)
                throw new BusinessRulesException("El password no es válido.", "InvalidPassword");

            // The stored value is compared with GetCryptoPass applied to the supplied login and
            // password, not with the plain password; the login is passed as typed, while the
            // lookup above ignores case.
            var cryptoPass = UserHelper.GetCryptoPass(login.Value, pass.Value);
            if (!storedPass.Value.Equals(cryptoPass))
                throw new BusinessRulesException("El password no es válido.", "InvalidPassword");


            return user;
        }

        /* En base al contenido que recibe encuentra el Usuario al que le pertenece */
        public User GetUser(ICollection<AuthAttributeDto> authAttributeData, IDataContext context)
        {
            AuthAttributeDto login, pass;
            ExtractParams(authAttributeData, out login, out pass);

            var user = UserByUserName(login.Value, context);
            if (user == null) throw new BusinessRulesException("No existe el usuario.", "InvalidUserName");

            // Unlike AuthUser, the password is optional here: with no Password attribute the user
            // is returned on the login alone, and with one it must match as in AuthUser.
            if (pass != null)
            {
                var storedPass =
                    user.AuthValues.FirstOrDefault(
                        d => d.AttributeCode.Equals(CodeConst.AuthAttribute.CryptoPass.Code));

                if (storedPass == null)
                    throw new BusinessRulesException("El password no es válido.", "InvalidPassword");

                var cryptoPass = UserHelper.GetCryptoPass(login.Value, pass.Value);
                if (!storedPass.Value.Equals(cryptoPass))
                    throw new BusinessRulesException("El password no es válido.", "InvalidPassword");
            }


            return user;
        }

        /* Proceso invocado cada vez que alguien agrega atributos al usuario y deja guardando dichos atributos. */
        public void ApplyAuthMethod(ICollection<AuthAttributeDto> authAttributeData, User user, IDataContext context)
        {
            AuthAttributeDto login, pass;
            ExtractParams(authAttributeData, out login, out pass);

            // Problems are collected rather than thrown one at a time, so a single
            // BusinessRulesException can report all of them together.
            var invalidItems = new List<InvalidItem>();

            if (login == null || string.IsNullOrWhiteSpace(login.Value))
                invalidItems.Add(new InvalidItem("El nombre de usuario no puede estar vacio.", "UserNameCantBeEmpty"));

            var storedPass =
                user.AuthValues.FirstOrDefault(
                    r => r.AttributeCode.Equals(CodeConst.AuthAttribute.CryptoPass.Code));

            // An empty password is an error only for a user who has no CryptoPass yet; for a user
            // who already has one, this check lets it through.
            if ((pass == null || string.IsNullOrWhiteSpace(pass.Value))
                && storedPass == null)
                invalidItems.Add(new InvalidItem("El Password no puede estar vacio.", "PasswordCantBeEmpty"));

            // The length counts whitespace: "abc" gives PasswordTooShort and "abcd" passes, and a
            // three-space value fails here even when the empty check above did not.
            if (pass != null
                && pass.Value != null
                && pass.Value.Length < 4)
                invalidItems.Add(new InvalidItem("La longitud del Password no puede ser menor a 4 caracteres.", "PasswordTooShort"));

            if (login != null)
            {
                var loginOwner = UserByUserName(login.Value, context);
                // A login held by another user is a duplicate; the user's own login is not.
                if (loginOwner != null && !loginOwner.Id.Equals(user.Id))
                {
                    invalidItems.Add(new InvalidItem("El login de usuario ya esta usado.", "DuplicateLogin"));
                }
            }

            // Nothing on the user is changed unless every check above passed.
            if (invalidItems.Any()) throw new BusinessRulesException(invalidItems);

            if (login == null) return;


            // Unlike the other lookups, this match also requires the LoginPassword method code and
            // compares both codes under the invariant culture.
            var storedUserName = user.AuthValues.FirstOrDefault(av =>
                    av.AttributeCode.Equals(CodeConst.AuthAttribute.UserName.Code, StringComparison.InvariantCulture) &&
                    av.AuthMethodCode.Equals(CodeConst.AuthMethod.LoginPassword.Code, StringComparison.InvariantCulture));
            if (storedUserName == null)
                user.AuthValues.Add(new AuthMethodValue
                {
                    Value = login.Value,
                    AttributeCode = CodeConst.AuthAttribute.UserName.Code,
                    AuthMethodCode = CodeConst.AuthMethod.LoginPassword.Code
                });
            else
                storedUserName.Value = login.Value;

            // Without a Password attribute, any existing CryptoPass entry is left as it is.
            if (pass == null) return;

            // The new or replaced CryptoPass is built from the login being saved together with the
            // new password.
            if (storedPass == null)
                user.AuthValues.Add(new AuthMethodValue
                {
                    Value = UserHelper.GetCryptoPass(login.Value, pass.Value),
                    AttributeCode = CodeConst.AuthAttribute.CryptoPass.Code,
                    AuthMethodCode = CodeConst.AuthMethod.LoginPassword.Code
                });
            else
                storedPass.Value = UserHelper.GetCryptoPass(login.Value, pass.Value);
        }

        private static void ExtractParams(ICollection<AuthAttributeDto> authAttributeData, out AuthAttributeDto login,
            out AuthAttributeDto pass)
        {
            // Only the first attribute with each code is taken, and later duplicates are ignored;
            // the password may come back null, but a missing UserName throws
            // ArgumentNullException.
            login = authAttributeData.FirstOrDefault(
                r => r.AttributeCode.Equals(CodeConst.AuthAttribute.UserName.Code));
            pass = authAttributeData.FirstOrDefault(
                r => r.AttributeCode.Equals(CodeConst.AuthAttribute.Password.Code));
            if (login == null) throw new ArgumentNullException("authAttributeData", "[UserName] no parametrizado.");
        }

        private static User UserByUserName(string userName, IDataContext context)
        {
            // Matches any AuthMethodValue whose code is UserName and whose value equals the name
            // ignoring case, so "admin" and "ADMIN" find the same owner; the first match is used.
            var view = context.GetView<AuthMethodValue, int>();
            var authValue =
                view.Query(
                    d => d.AttributeCode == CodeConst.AuthAttribute.UserName.Code && d.Value.Equals(userName, StringComparison.InvariantCultureIgnoreCase))
                    .FirstOrDefault();

            if (authValue == null) return null;

            // Returns null when no value matches or no User has that UserId; callers turn null
            // into InvalidUserName or treat the login as free.
            return context.GetView<User, Guid>().Query(r => r.Id == authValue.UserId).FirstOrDefault();
        }


    }
}
