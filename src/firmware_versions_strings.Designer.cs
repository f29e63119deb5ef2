namespace autopilot_control_panel {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class firmware_versions_strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal firmware_versions_strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("autopilot_control_panel.firmware_versions_strings", typeof(firmware_versions_strings).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to Version Date : &quot;12-May-2013&quot;.
        /// </summary>
        internal static string AutopilotFirmwareDate {
            get {
                return ResourceManager.GetString("AutopilotFirmwareDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version Number: 0.5.2.2.
        /// </summary>
        internal static string AutopilotFirmwareVersion {
            get {
                return ResourceManager.GetString("AutopilotFirmwareVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version Date : &quot;12-May-2013&quot;
        ///
        ///Version Number: 0.5.2.2.
        /// </summary>
        internal static string FirmwareVersions {
            get {
                return ResourceManager.GetString("FirmwareVersions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version Date : &quot;12-May-2013&quot;.
        /// </summary>
        internal static string GroundStationFirmwareDate {
            get {
                return ResourceManager.GetString("GroundStationFirmwareDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version Number: 0.5.2.2.
        /// </summary>
        internal static string GroundStationFirmwareVersion {
            get {
                return ResourceManager.GetString("GroundStationFirmwareVersion", resourceCulture);
            }
        }
    }
}
