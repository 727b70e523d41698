namespace cc.brirazo.evvetia {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resource1 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resource1() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("cc.brirazo.evvetia.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string Button_1 {
            get {
                return ResourceManager.GetString("Button_1", resourceCulture);
            }
        }

        public static string S_Button_Start {
            get {
                return ResourceManager.GetString("S_Button_Start", resourceCulture);
            }
        }

        public static string S_Label_EmptyNotAllowedForUseridOrPassword {
            get {
                return ResourceManager.GetString("S_Label_EmptyNotAllowedForUseridOrPassword", resourceCulture);
            }
        }

        public static string S_Label_LogIne11Fail {
            get {
                return ResourceManager.GetString("S_Label_LogIne11Fail", resourceCulture);
            }
        }

        public static string S_Title_CannotLogin {
            get {
                return ResourceManager.GetString("S_Title_CannotLogin", resourceCulture);
            }
        }

        public static string Title_1 {
            get {
                return ResourceManager.GetString("Title_1", resourceCulture);
            }
        }
    }
}
