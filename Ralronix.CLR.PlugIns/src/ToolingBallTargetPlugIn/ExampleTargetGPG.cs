/*
 * Fits a least-squares plane to each group of azimuth-elevation-range points and reports the
 * plane's normal as a vector. All the work runs synchronously inside BeginExecute on the caller's
 * thread. Each non-empty group is converted to 3D points, fitted, and sent through
 * OnTargetProgress, and OnTargetFinished follows with an empty TargetOutputGeometry. The
 * descriptor declares no settings, so the setting methods only throw.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Drawing;

using Ralronix.CLR.Core;
using Ralronix.CLR.Controller;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.PlugIns.ToolingBallTargetPlugIn
{
	public class ExampleTargetGPG : ITarget
	{
		#region ITarget Public Members

		public event EventHandler<TargetStatusEventArgs> OnTargetStatus;

		public event EventHandler<TargetOutputGeometry> OnTargetProgress;

		public event EventHandler<TargetOutputGeometry> OnTargetFinished;

		private static ExampleTargetDescriptorGPG s_desc;
		public ITargetDescriptor TargetDescriptor
		{
			get
			{
				if ( s_desc == null )
					s_desc = new ExampleTargetDescriptorGPG();

				return s_desc;
			}
		}

		/// <summary>
		/// Runs to completion before returning. An exception from missing input or from the fit
		/// propagates to the caller without OnTargetFinished, while finally still clears
		/// _bExecuting.
		/// </summary>
		public void BeginExecute(ClrController controller)
		{
			try
			{
				_bExecuting = true;

				if ( _inputPointGroups == null ) 
					throw new Exception(Localizer.GetLocalStr("InvalidInput"));

				int nGroupNum = 1;
				foreach ( List<AzElRange> Points in _inputPointGroups.Groups)
				{
					AsiPoint3DCollection Points3d = new AsiPoint3DCollection();

					// Groups are numbered from 1 against the total. An empty group still gets a
					// status message and a number, but no progress event.
					SendStatus(String.Format(Localizer.GetLocalStr("ExecExampleN"),nGroupNum,_inputPointGroups.Groups.Count));
					// Do something with the input data (convert to AsiPoint3DCollection for Least-Squares Plane Fit)
					if ( Points.Count > 0 )
					{
						foreach ( AzElRange rangAzEl in Points)
						{
							Points3d.Add(rangAzEl.ToAsiPoint3D());
						}

						// Find Least-Squares plane from the data
						AsiPlane planeFit = AsiPlane.LSQ(Points3d);

						// Create an object of type VectorOutputGeometry, containing a single normal vector, to represent the plane's normal vector
						VectorOutputGeometry vod = new VectorOutputGeometry();
						// The vector runs from the fitted plane's point to that point plus the
						// plane's vector, both turned back into azimuth-elevation-range, with
						// quality fixed at 100.
						AzElRangeVectorQuality azElRangeVectorQuality = new AzElRangeVectorQuality( new AzElRange(planeFit.Point), new AzElRange(planeFit.Point + planeFit.Vector), 100 );
						vod.Vectors.Add(azElRangeVectorQuality);

						// Push the results to the user
						SendProgress(vod);
					}

					nGroupNum++;
				}

				// Finally, notify the controller that the target is finished
				SendFinished();
			}
			finally
			{
				_bExecuting = false;
			}
		}

		public bool IsExecuting
		{
			get
			{
				return _bExecuting;
			}
		}

		/// <summary>
		/// There is nothing to stop, since BeginExecute does all its work before returning.
		/// </summary>
		public void CancelExecution()
		{
			// Do nothing
		}

		/// <summary>
		/// There are no settings to restore, so only the executing check remains.
		/// </summary>
		public void Reset()
		{
			if ( _bExecuting )
				throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

		}

		public TargetInputGeometry InputGeometry
		{
			set
			{
				if ( _bExecuting )
					throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

				if ( value != null )
				{
					if ( !typeof (InputGeometryGroupPointGroup).IsAssignableFrom(value.GetType()) )
						throw new Exception(Localizer.GetLocalStr("InvalidInputGeometryTypeGeneral"));

					_inputPointGroups = value as InputGeometryGroupPointGroup;
				}
				else
					_inputPointGroups = null;
			}
			get
			{
				return _inputPointGroups;
			}
		}

		/// <summary>
		/// Every name is unknown because the descriptor lists no settings.
		/// </summary>
		public void SetSettingValue(string strName,object value)
		{
			if ( _bExecuting )
				throw new Exception(Localizer.GetLocalStr("CannotChangePropertiesWhileExecuting"));

			throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
		}

		public object GetSettingValue(string strName)
		{
			throw new Exception(Localizer.GetLocalStr("UnknownProperty"));
		}

		#endregion

		private void SendStatus(String str)
		{
			if ( OnTargetStatus != null )
				OnTargetStatus(this,new TargetStatusEventArgs(str));
		}

		private void SendProgress(VectorOutputGeometry vod)
		{
			if ( OnTargetProgress != null )
				OnTargetProgress(this,vod);
		}

		private void SendFinished()
		{
			if ( OnTargetFinished != null)
				OnTargetFinished(this,new TargetOutputGeometry());
		}

		private InputGeometryGroupPointGroup _inputPointGroups;
		private bool _bExecuting;
	}

	class ExampleTargetDescriptorGPG : ITargetDescriptor
	{
		#region ITargetDescriptor Members

		public string Name
		{
			get { return "ExampleGPG"; }
		}

		public string LocalizedName
		{
			get { return Localizer.GetLocalStr("ExampleTargetNameGPG"); }
		}

		public string Description
		{
			get { return Localizer.GetLocalStr("ExampleTargetDescriptionGPG"); }
		}

		public int[] Version
		{
			get { return new int[]{1,0,1,1}; }
		}

		public Type TargetType
		{
			get { return typeof (ExampleTargetGPG); }
		}

		public Type[] InputGeometryType
		{
			get { return new Type[]{typeof (InputGeometryGroupPointGroup)}; }
		}

		public Type[] OutputGeometryType
		{
			get { return new Type[]{typeof (VectorOutputGeometry)}; }
		}

		public SettingDescriptor[] Settings
		{
			// Returns null rather than an empty array, so code that enumerates Settings has to
			// handle null.
			get { return null; }
		}

		public ITarget CreateNewTargetInstance()
		{
			return new ExampleTargetGPG();
		}

		public Icon TargetIcon
		{
			get { return null; }
		}

		#endregion
	}
}
