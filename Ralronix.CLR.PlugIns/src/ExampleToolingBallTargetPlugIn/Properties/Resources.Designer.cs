namespace Ralronix.CLR.PlugIns.ExampleToolingBallTargetPlugIn.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ralronix.CLR.PlugIns.ExampleToolingBallTargetPlugIn.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BackSideToolingBallTargetDescription {
            get {
                return ResourceManager.GetString("BackSideToolingBallTargetDescription", resourceCulture);
            }
        }
        
        internal static string BackSideToolingBallTargetName {
            get {
                return ResourceManager.GetString("BackSideToolingBallTargetName", resourceCulture);
            }
        }
        
        internal static string CannotChangePropertiesWhileExecuting {
            get {
                return ResourceManager.GetString("CannotChangePropertiesWhileExecuting", resourceCulture);
            }
        }
        
        internal static string CompletedMeasurement {
            get {
                return ResourceManager.GetString("CompletedMeasurement", resourceCulture);
            }
        }
        
        internal static string CompletedMeasurementMCM {
            get {
                return ResourceManager.GetString("CompletedMeasurementMCM", resourceCulture);
            }
        }
        
        internal static string CompletedMeasurementTri {
            get {
                return ResourceManager.GetString("CompletedMeasurementTri", resourceCulture);
            }
        }
        
        internal static string Diameter {
            get {
                return ResourceManager.GetString("Diameter", resourceCulture);
            }
        }
        
        internal static string DiameterDescription {
            get {
                return ResourceManager.GetString("DiameterDescription", resourceCulture);
            }
        }
        
        internal static string DiameterPropMustBeDouble {
            get {
                return ResourceManager.GetString("DiameterPropMustBeDouble", resourceCulture);
            }
        }
        
        internal static string ExampleTargetDescription {
            get {
                return ResourceManager.GetString("ExampleTargetDescription", resourceCulture);
            }
        }
        
        internal static string ExampleTargetDescriptionGPG {
            get {
                return ResourceManager.GetString("ExampleTargetDescriptionGPG", resourceCulture);
            }
        }
        
        internal static string ExampleTargetNameGPG {
            get {
                return ResourceManager.GetString("ExampleTargetNameGPG", resourceCulture);
            }
        }
        
        internal static string ExampleTargetNameP2P {
            get {
                return ResourceManager.GetString("ExampleTargetNameP2P", resourceCulture);
            }
        }
        
        internal static string ExampleTargetNameVG {
            get {
                return ResourceManager.GetString("ExampleTargetNameVG", resourceCulture);
            }
        }
        
        internal static string ExecExampleN {
            get {
                return ResourceManager.GetString("ExecExampleN", resourceCulture);
            }
        }
        
        internal static string FailedMCM {
            get {
                return ResourceManager.GetString("FailedMCM", resourceCulture);
            }
        }
        
        internal static string FailedMCMConfidence {
            get {
                return ResourceManager.GetString("FailedMCMConfidence", resourceCulture);
            }
        }
        
        internal static string FlipTestTargetDescription {
            get {
                return ResourceManager.GetString("FlipTestTargetDescription", resourceCulture);
            }
        }
        
        internal static string FlipTestTargetName {
            get {
                return ResourceManager.GetString("FlipTestTargetName", resourceCulture);
            }
        }
        
        internal static string InvalidInput {
            get {
                return ResourceManager.GetString("InvalidInput", resourceCulture);
            }
        }
        
        internal static string InvalidInputGeometryType {
            get {
                return ResourceManager.GetString("InvalidInputGeometryType", resourceCulture);
            }
        }
        
        internal static string InvalidInputGeometryTypeGeneral {
            get {
                return ResourceManager.GetString("InvalidInputGeometryTypeGeneral", resourceCulture);
            }
        }
        
        internal static string MCMTargetDescription {
            get {
                return ResourceManager.GetString("MCMTargetDescription", resourceCulture);
            }
        }
        
        internal static string MCMTargetName {
            get {
                return ResourceManager.GetString("MCMTargetName", resourceCulture);
            }
        }
        
        internal static string MeasuredBackTb {
            get {
                return ResourceManager.GetString("MeasuredBackTb", resourceCulture);
            }
        }
        
        internal static string MeasuredFrontTb {
            get {
                return ResourceManager.GetString("MeasuredFrontTb", resourceCulture);
            }
        }
        
        internal static string MeasuredTb {
            get {
                return ResourceManager.GetString("MeasuredTb", resourceCulture);
            }
        }
        
        internal static string MeasuredTri {
            get {
                return ResourceManager.GetString("MeasuredTri", resourceCulture);
            }
        }
        
        internal static string MeasuringBackTb {
            get {
                return ResourceManager.GetString("MeasuringBackTb", resourceCulture);
            }
        }
        
        internal static string MeasuringFrontTb {
            get {
                return ResourceManager.GetString("MeasuringFrontTb", resourceCulture);
            }
        }
        
        internal static string MeasuringTb {
            get {
                return ResourceManager.GetString("MeasuringTb", resourceCulture);
            }
        }
        
        internal static string MeasuringTri {
            get {
                return ResourceManager.GetString("MeasuringTri", resourceCulture);
            }
        }
        
        internal static string MovedToBackTb {
            get {
                return ResourceManager.GetString("MovedToBackTb", resourceCulture);
            }
        }
        
        internal static string MovedToFrontTb {
            get {
                return ResourceManager.GetString("MovedToFrontTb", resourceCulture);
            }
        }
        
        internal static string MovedToTb {
            get {
                return ResourceManager.GetString("MovedToTb", resourceCulture);
            }
        }
        
        internal static string MovedToTri {
            get {
                return ResourceManager.GetString("MovedToTri", resourceCulture);
            }
        }
        
        internal static string MovingToBackTb {
            get {
                return ResourceManager.GetString("MovingToBackTb", resourceCulture);
            }
        }
        
        internal static string MovingToFrontTb {
            get {
                return ResourceManager.GetString("MovingToFrontTb", resourceCulture);
            }
        }
        
        internal static string MovingToTb {
            get {
                return ResourceManager.GetString("MovingToTb", resourceCulture);
            }
        }
        
        internal static string MovingToTri {
            get {
                return ResourceManager.GetString("MovingToTri", resourceCulture);
            }
        }
        
        internal static string NumberOfTargets {
            get {
                return ResourceManager.GetString("NumberOfTargets", resourceCulture);
            }
        }
        
        internal static string NumberOfTargetsDescription {
            get {
                return ResourceManager.GetString("NumberOfTargetsDescription", resourceCulture);
            }
        }
        
        internal static string ShortRangeToolingBallTargetDescription {
            get {
                return ResourceManager.GetString("ShortRangeToolingBallTargetDescription", resourceCulture);
            }
        }
        
        internal static string ShortRangeToolingBallTargetName {
            get {
                return ResourceManager.GetString("ShortRangeToolingBallTargetName", resourceCulture);
            }
        }
        
        internal static string ToolingBallTargetDescription {
            get {
                return ResourceManager.GetString("ToolingBallTargetDescription", resourceCulture);
            }
        }
        
        internal static string ToolingBallTargetName {
            get {
                return ResourceManager.GetString("ToolingBallTargetName", resourceCulture);
            }
        }
        
        internal static string TrihedralTargetDescription {
            get {
                return ResourceManager.GetString("TrihedralTargetDescription", resourceCulture);
            }
        }
        
        internal static string TrihedralTargetName {
            get {
                return ResourceManager.GetString("TrihedralTargetName", resourceCulture);
            }
        }
        
        internal static string UnknownProperty {
            get {
                return ResourceManager.GetString("UnknownProperty", resourceCulture);
            }
        }
        
        internal static string UserCancelled {
            get {
                return ResourceManager.GetString("UserCancelled", resourceCulture);
            }
        }
    }
}
