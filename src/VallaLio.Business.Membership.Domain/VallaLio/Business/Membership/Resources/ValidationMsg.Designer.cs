namespace VallaLio.Business.Membership.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ValidationMsg {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ValidationMsg() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VallaLio.Business.Membership.Resources.ValidationMsg", typeof(ValidationMsg).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CreatedDateCannotBeNull {
            get {
                return ResourceManager.GetString("CreatedDateCannotBeNull", resourceCulture);
            }
        }
        
        internal static string FirstNameCannotBeNull {
            get {
                return ResourceManager.GetString("FirstNameCannotBeNull", resourceCulture);
            }
        }
        
        internal static string InvalidApplication {
            get {
                return ResourceManager.GetString("InvalidApplication", resourceCulture);
            }
        }
        
        internal static string InvalidUserName {
            get {
                return ResourceManager.GetString("InvalidUserName", resourceCulture);
            }
        }
        
        internal static string LastNameCannotBeNull {
            get {
                return ResourceManager.GetString("LastNameCannotBeNull", resourceCulture);
            }
        }
        
        internal static string MemberEmailEmailValid {
            get {
                return ResourceManager.GetString("MemberEmailEmailValid", resourceCulture);
            }
        }
        
        internal static string MemberEmailRequired {
            get {
                return ResourceManager.GetString("MemberEmailRequired", resourceCulture);
            }
        }
        
        internal static string MemberEmailStringLength {
            get {
                return ResourceManager.GetString("MemberEmailStringLength", resourceCulture);
            }
        }
        
        internal static string MemberFirstNameRequired {
            get {
                return ResourceManager.GetString("MemberFirstNameRequired", resourceCulture);
            }
        }
        
        internal static string MemberLastNameRequired {
            get {
                return ResourceManager.GetString("MemberLastNameRequired", resourceCulture);
            }
        }
        
        internal static string UidCannotBeNull {
            get {
                return ResourceManager.GetString("UidCannotBeNull", resourceCulture);
            }
        }
        
        internal static string UidCodeRequired {
            get {
                return ResourceManager.GetString("UidCodeRequired", resourceCulture);
            }
        }
        
        internal static string UidCodeStringLength {
            get {
                return ResourceManager.GetString("UidCodeStringLength", resourceCulture);
            }
        }
        
        internal static string UidSerieRequired {
            get {
                return ResourceManager.GetString("UidSerieRequired", resourceCulture);
            }
        }
        
        internal static string UidSerieStringLength {
            get {
                return ResourceManager.GetString("UidSerieStringLength", resourceCulture);
            }
        }
        
        internal static string UserNameCannotBeNull {
            get {
                return ResourceManager.GetString("UserNameCannotBeNull", resourceCulture);
            }
        }
    }
}
