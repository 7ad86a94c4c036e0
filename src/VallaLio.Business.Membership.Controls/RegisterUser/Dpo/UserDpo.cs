/*
 * Holds one member's editable details for the registration screen. Each setter stores its value
 * through SetProperty, passing the property name taken from a lambda. The Required and EmailValid
 * attributes carry each rule's error text. MemberUserViewModel checks IsValid on this object
 * before its save command can run, and in existing-member mode it fills a fresh instance from the
 * service.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Seed.Validator.DataAnnotations;
using VallaLio.Seed.ViewModel.Observable;
using VallaLio.Seed.Helper;

namespace VallaLio.Business.Membership.RegisterUser.Dpo
{
    /// <summary>
    /// Editable member details, validated through data annotations. MemberUserViewModel copies them
    /// into a UserDto when saving.
    /// </summary>
    public class UserDpo : ValidatableBase
    {
     
        #region

        /// <summary>
        /// These backing fields change only through SetProperty in the setters, except uidCode,
        /// which the constructor assigns directly.
        /// </summary>
        private string userName;
        private string firstName;
        private string lastName;
        private string email;
        private string uidCode;
        private string uidSerie;
        private Guid memberId;
        private ObservableCollection<AuthAttributeDto> authData;

        #endregion

        #region Properties


        /// <summary>
        /// In new-member mode MemberUserViewModel overwrites this with the selected login after its
        /// spaces become underscores, so an entered value does not last.
        /// </summary>
        [Required(ErrorMessage = "Field 'UserName' is required.")]
        public string UserName
        {
            get
            {
               return userName;
            }
            set
            {
               SetProperty(ref userName, value, MemberHelper.Name(() => UserName));
            }
        }

        [Required(ErrorMessage = "Field 'First Name' is required.")]
        public string FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                SetProperty(ref firstName, value, MemberHelper.Name(() => FirstName));
            }
        }

        [Required(ErrorMessage = "Field 'Last Name' is required.")]
        public string LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                SetProperty(ref lastName, value, MemberHelper.Name(() => LastName));
            }
        }

        /// <summary>
        /// Read-only and rebuilt on every read from LastName and FirstName; it has no backing field
        /// of its own.
        /// </summary>
        public string FullName
        {
            get
            {
                // Formats as "Last, First": "Diaz" and "Ana" give "Diaz, Ana". A null part formats
                // as empty, giving ", Ana".
                return string.Format ("{0}, {1}",LastName,FirstName);
            }
        }

        /// <summary>
        /// Email is guarded only by EmailValid; unlike the name and id fields it carries no
        /// Required attribute.
        /// </summary>
        [EmailValid(ErrorMessage = "Must input a valid 'Email' adrress.")]
        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                SetProperty(ref email, value, MemberHelper.Name(() => Email));
            }
        }

        /// <summary>
        /// A new instance already holds "DNI" here, so this rule fails only once the value is
        /// cleared or replaced with null.
        /// </summary>
        [Required(ErrorMessage = "Field 'Code UidType' is required.")]
        public string UidCode
        {
            get
            {
                return uidCode;
            }
            set
            {
                SetProperty(ref uidCode, value, MemberHelper.Name(() => UidCode));
            }
        }

        /// <summary>
        /// Both id fields are copied unchanged into the UserDto on save and filled from the loaded
        /// member in existing-member mode.
        /// </summary>
        [Required(ErrorMessage = "Field 'Personal Id' is required.")]
        public string UidSerie
        {
            get
            {
                return uidSerie;
            }
            set
            {
                SetProperty(ref uidSerie, value, MemberHelper.Name(() => UidSerie));
            }
        }

        /// <summary>
        /// Stays Guid.Empty until an existing member is loaded.
        /// </summary>
        public Guid MemberId
        {
            get
            {
                return memberId;
            }
            set
            {
                SetProperty(ref memberId, value, MemberHelper.Name(() => MemberId));
            }
        }

        /// <summary>
        /// Setting a new collection raises a change notification. Adding or removing items changes
        /// the same collection, so this setter is not called for them.
        /// </summary>
        public ObservableCollection<AuthAttributeDto> AuthData
        {
            get
            {
                return authData;
            }
            set
            {
                SetProperty(ref authData, value, MemberHelper.Name(() => AuthData));
            }
        }
        #endregion

        public UserDpo()
        {
            // AuthData starts empty, never null, for a new instance.
            AuthData = new ObservableCollection<AuthAttributeDto>();
            // Setting the field directly gives the "DNI" default without raising a change
            // notification during construction.
            uidCode = "DNI";
        }
    }
}
