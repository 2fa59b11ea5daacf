using System;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Describes a general setting, by name, type, units, min, max, default, description, etc.
	/// </summary>
	public class SettingDescriptor
  {
    /// <summary>
    /// The type of unit of measure, for settings with units
    /// </summary>
    public enum SettingUnitType
    {
      /// <summary>
      /// This setting does not use units
      /// </summary>
      None,

      /// <summary>
      /// It's a Length type unit of measure, like inches or meters
      /// </summary>
      Length,

      /// <summary>
      /// It's an Angle type unit of mesaure, like degree or rad
      /// </summary>
      Angle,

      /// <summary>
      /// It's a Temperature type unit of measure
      /// </summary>
      Temperature,

      /// <summary>
      /// It's a Pressure type unit of measure
      /// </summary>
      Pressure,

      /// <summary>
      /// Other names of Length used by the plug-ins
      /// </summary>
      Distance = Length,
      LINEAR_UNIT = Length,

      /// <summary>
      /// Other names of None used by the plug-ins
      /// </summary>
      Unitless = None,
      Other = None,
      Double = None,
      Value = None,
      INT_UNIT = None,
    }

    /// <summary>
    /// Descriptors are immutable once built. Only the constructor assigns these fields, and the
    /// properties are get-only.
    /// </summary>
    private Type _typSettingType;
    private SettingUnitType	_settingUnitType;
    /// <summary>
    /// The default value is stored as object. Nothing here checks that it matches SettingType or
    /// lies within any range.
    /// </summary>
    private object _objDefaultValue;
    /// <summary>
    /// Strings default to empty so the default constructor never yields null names or descriptions.
    /// </summary>
    private string _strName = "";
    private string _strLocalizedName = "";
    private string _strDescription = "";
    private string _strCategory = "";
    private bool _bIsAdvancedSetting;

    /// <summary>
    /// Default Ctor
    /// </summary>
    public SettingDescriptor()
    {
    }

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="strNm">Name of Setting</param>
    /// <param name="strLocalNm">Localized name of Setting</param>
    /// <param name="strDesc">Person-readable description of Setting</param>
    /// <param name="strCategory">A named of a category for the setting. e.g  "General"</param>
    /// <param name="bIsAdvancedSetting">Whether or not this is an advanced setting</param>
    /// <param name="typ">The type of value of this setting</param>
    /// <param name="unit">The unit type for this setting</param>
    /// <param name="defaultVal">The default value</param>
    public SettingDescriptor( string strNm, string strLocalNm, string strDesc, string strCategory,
      bool bIsAdvancedSetting, Type typ, SettingUnitType unit, object defaultVal)
    {
      _strName = strNm;
      _strLocalizedName = strLocalNm;
      _strDescription	  = strDesc;
      _typSettingType	  = typ;
      _settingUnitType	  = unit;
      _objDefaultValue    = defaultVal;
      _strCategory        = strCategory;
      _bIsAdvancedSetting = bIsAdvancedSetting;
    }

    /// <summary>
    /// Ctor of a setting in no category that is not advanced
    /// </summary>
    public SettingDescriptor( string strNm, string strLocalNm, string strDesc, Type typ, SettingUnitType unit, object defaultVal)
      : this( strNm, strLocalNm, strDesc, "", false, typ, unit, defaultVal)
    {
    }

    /// <summary>
    /// Name of Setting
    /// </summary>
    public string Name	{ get { return _strName; } }
		
    /// <summary>
    /// Locallized Name for Setting
    /// </summary>
    public string LocalizedName { get { return _strLocalizedName; } }
		
    /// <summary>
    /// Description of Setting
    /// </summary>
    public string Description	{ get { return _strDescription; } }
		
    /// <summary>
    /// Type of setting
    /// </summary>
    public Type SettingType { get { return _typSettingType; } }

    /// <summary>
    /// Type of unit used
    /// </summary>
    public SettingUnitType UnitType {get {return _settingUnitType;}	}

    /// <summary>
    /// Default Value
    /// </summary>
    public object DefaultValue	{ get { return _objDefaultValue; } } 

    /// <summary>
    /// The name of the category
    /// </summary>
    public string CategoryName {get {return _strCategory;}}

    /// <summary>
    /// True if this is an advanced setting which should only be changed by an advanced user.
    /// </summary>
    public bool IsAdvancedSetting {get { return _bIsAdvancedSetting; } }
  }
}
