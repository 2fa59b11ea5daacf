using System;
using Obratec.Coordinates;
using System.Collections;
using Obratec.DataBinding;
using Obratec.Logging;

namespace Obratec.Application.LaserEdge.Tool
{
	//---------------------------------------------------------------------
	/// <summary>
	/// Class that represents a tool holding a collection of targets.
	/// </summary>
	//---------------------------------------------------------------------
	[Serializable]
	public class Tool: BindingList
	{
		[NonSerialized]
		Log vtkLog = null;

		protected string _name;
		protected CoordinateSystem _coordinateSystem;
		protected Units _toolUnits;
		protected double _tolerance;		
		private int _driftCheckInterval;
		private double _allowedTargetDrift;
		private ToolPerspective.ToolPerspective _measure;
		private ToolPerspective.ToolPerspective _actual;

		//---------------------------------------------------------------------
		/// <summary>
		/// Default constructor
		/// </summary>
		//---------------------------------------------------------------------
		public Tool()
		{
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the name of the tool
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the coordinate system for this tool.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual CoordinateSystem CoordinateSystem
		{
			get
			{
				return _coordinateSystem;
			}
			set
			{
				_coordinateSystem = value;
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the units for this tool.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual Units Units
		{
			get
			{
				return _toolUnits;
			}
			set
			{
				_toolUnits = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the tolerance of the tool
		/// </summary>
		//---------------------------------------------------------------------
		public virtual double Tolerance
		{
			get
			{
				return _tolerance;
			}
			set
			{
				_tolerance = value;
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the drift check interval of the tool.
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public virtual int DriftCheckInterval
		{
			get
			{
				return this._driftCheckInterval;
			}
			set
			{
				this._driftCheckInterval = value;
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the allowable target drift for this tool.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual double AllowedTargetDrift
		{
			get
			{
				return this._allowedTargetDrift;
			}
			set
			{
				this._allowedTargetDrift = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the perspective the tool is measured in.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual ToolPerspective.ToolPerspective Measure
		{
			get
			{
				return this._measure;
			}
			set
			{
				this._measure = value;
				LinkTargets(value);
				NotifyPropertyChanged("Measure");
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the perspective of the tool's actual position.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual ToolPerspective.ToolPerspective Actual
		{
			get
			{
				return this._actual;
			}
			set
			{
				this._actual = value;
				LinkTargets(value);
				NotifyPropertyChanged("Actual");
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// The laser targets of the perspective follow this tool's targets of the same name (a
		/// perspective read back from XML brings copies of them).
		/// </summary>
		//---------------------------------------------------------------------
		private void LinkTargets(ToolPerspective.ToolPerspective perspective)
		{
			if (perspective == null || perspective.Targets == null)
				return;
			foreach (ToolPerspective.LaserTarget laserTarget in perspective.Targets)
			{
				ToolTarget own = GetToolTargetByName(laserTarget.ToString());
				if (own != null && own != laserTarget.ToolTarget)
				{
					System.Collections.Hashtable data = laserTarget.PersistentElements;
					data["ToolTarget"] = own;
					laserTarget.PersistentElements = data;
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Loops thru the target collection to find a specific target.
		/// </summary>
		/// <param name="ttName">target name</param>
		//---------------------------------------------------------------------
		public ToolTarget GetToolTargetByName(string ttName)
		{
			// Returns the first target with a matching name, or null when there is none.
			foreach(ToolTarget tt in this)
			{
				if (ttName == tt.Name) return tt;
			}
			return null;
		}
		//--------------------
    public ToolTarget this[ int index ]
		{
      get { return ((ToolTarget) base[index]); }
      set
		  {
		    // Equals is called on the new value, so assigning null throws. Assigning an equal
		    // target raises no notification.
		    if (!value.Equals(base[index]))
        {
          base[index] = value;
          // The notification name is the index in brackets, for example "[3]".
          NotifyPropertyChanged("[" + index + "]");
        }
      }
    }
    //---------------------------------------------------------------------
    public ToolTarget this[ string targetID ]
    {
      get
      {
        ToolTarget lFoundTarget = null;
        foreach(ToolTarget lTarget in this)
        {
          // Throws if any target checked before the match has a null Name. Here a null targetID
          // never matches, whereas GetToolTargetByName returns a target whose name is null.
          if ( lTarget.Name.Equals(targetID) )
          {
            lFoundTarget = lTarget;
            break;
          }
        } 
        return lFoundTarget;
      }
    }
    //---------------------------------------------------------------------
    protected override void AttachChildItem(object item)
		{
      ((BindingSource) item).PropertyChanged += SubItem_Changed;
    }
		//---------------------------------------------------------------------
		/// <summary>
		/// Returns the data that is to be serialized from this class
		/// </summary>
		//---------------------------------------------------------------------
		public virtual System.Collections.ArrayList GetPersistantData(System.Collections.ArrayList dataList)
		{
			Tool tool = new Tool();
			tool.Name = this.Name;
			tool.CoordinateSystem = this.CoordinateSystem;
			tool.Units = this.Units;
			tool.Tolerance = this.Tolerance;
			tool.DriftCheckInterval = this.DriftCheckInterval;
			tool.AllowedTargetDrift = this.AllowedTargetDrift;
			dataList.Add(tool);
			return dataList;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Ses the persistent data to the specified object.
		/// </summary>
		/// <param name="data"></param>
		//---------------------------------------------------------------------
		public virtual void SetPersistantData(object data)
		{
			Tool tool = (Tool)data;
			this.Name = tool.Name;
			this.CoordinateSystem = tool.CoordinateSystem;
			this.Units = tool.Units;
			this.Tolerance = tool.Tolerance;
			this.DriftCheckInterval = tool.DriftCheckInterval;
			this.AllowedTargetDrift = tool.AllowedTargetDrift;
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Determines if a target is valid for this tool.
		/// </summary>
		/// <param name="targName">target name</param>
		/// <param name="target">target object</param>
		//---------------------------------------------------------------------
		public bool IsValidTarget(string targName, object target)
    {
      // A name must be given and no other target of the tool may have it.
      if (targName == null || targName.Trim().Length == 0)
        return false;
      foreach(ToolTarget lTarget in this)
      {
        if (lTarget != target && targName == lTarget.Name)
          return false;
      }
      return true;
    }
	}
}
