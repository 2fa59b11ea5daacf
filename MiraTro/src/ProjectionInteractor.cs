using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Lasers.ParallelProjectors;
using Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.Processing;
using Obratec.CoreLaser.Projection;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.Coordinates;
using Obratec.Resources;

namespace MiraTro
{	
	// --  Initializations
	public class ProjectionInteractor
	{
	
	
		#region Public region

		// Aliased enumerations
		public enum autoFocus { success = 0
			                 , notSupported
				    	     , outOfRange
					         , hardwareProblem
					       }


		#region Events

		// Define event handler delegate
		public event MiraTro.ReadyHandler ReadyEvent;
		public event MiraTro.ProjectionStatusHandler OnProjectionStatusChange;
		public event MiraTro.DisplayListChangeHandler OnProjectionDone;
		public event MiraTro.CalPtsSentHandler OnCalPtsSent;
		public event MiraTro.ProjectorDriftCalFailedHandler OnProjectorDriftCalFailed;

		#endregion	// Events


		#region Connect and Initialize
		
		public bool ConnectAndInitialize(bool allowNetworkProjectors)
		{
			return this.ConnectLaserManager(allowNetworkProjectors);
		}
		
		#endregion	// Connect and Initialize

		
		#region Projector Management


		#region LaserManager Management


		public bool ConnectLaserManager(bool allowNetworkProjectors)
		{
			if (this.alreadyConnected) return true;

			String path = ".";
			try
			{
				String documents = @"C:\ILS Data";
				if (System.IO.Directory.Exists(documents))
					path = documents;
			}
			catch (System.Exception ex)
			{
				return false;
			}
			

			// Get the local IP address.
			String localIP = String.Empty;

			try
			{
				Obratec.Connections.NetworkConnectionInfo[] arConnectionInfo = Obratec.Connections.NetworkConnectionInfo.GetInfo();
			
				Obratec.Connections.NetworkConnectionInfo ci1 = arConnectionInfo[0];
				if (ci1 != null && ci1.IPAddresses.Length > 0)
				{
					localIP = ci1.IPAddresses[0];
				}
			}
			catch (System.Exception ex)
			{
				return false;
			}
			// Create and initialize the resource manager.

			this.manager = new Obratec.PersistedProjectors.PersistedLaserManager(path, localIP);
			this.manager.PropertyChanged += new Obratec.DataBinding.ChangedEventHandler(manager_PropertyChanged);
			this.alreadyConnected = true;

			try
			{
				// Multicast settings for distribution within a local LAN; the configuration file
				// may name others.
				String multicastIP	= System.Configuration.ConfigurationManager.AppSettings["multicastIP"] ?? "225.0.1.2";
				int multicastPort	= Int32.Parse(System.Configuration.ConfigurationManager.AppSettings["multicastPort"] ?? "49490");

				// For the multicast method of distribution, the multicast connections must be properly initialized.
				if (allowNetworkProjectors == true)
					this.manager.MulticastConnections.Add(new Obratec.Connections.Multicast.MulticastConnection(localIP, multicastIP, multicastPort));
			}
			catch (System.Exception ex)
			{
				return false;
			}

			try
			{
				String parallelPort = "LPT1";

				try
				{
					// Add a driver for the projectors attached to the parallel port and start searching.
					Obratec.Connections.Parallel.ParallelConnection parallelConnection = new Obratec.Connections.Parallel.ParallelConnection((short) (Obratec.Connections.Parallel.Address) Enum.Parse(typeof(Obratec.Connections.Parallel.Address), parallelPort, true));
					this.manager.LaserDrivers.Add(new ParallelLaserDriver(parallelConnection));
					this.manager.BeginSearch(true);
				}
				catch (System.Exception ex)
				{
					return false;
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show("No \"parallelPort\" option specified in configuration file.");
				return false;
			}
			
			return true;
		}

		// This gets called whenever availability of projectors changes. Remove all the unavailable ones from the list.
		private void manager_PropertyChanged(Obratec.DataBinding.IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			ManagerPropertyChanged(sender, propertyPath);
		}

		private void ManagerPropertyChanged(Obratec.DataBinding.IBindingSource sender, string propertyPath)
		{
			if (propertyPath == "Resources.Available")
			{
				// Get the available projectors from the list and put it in availableLasers
				String[] ldriverList = sender["Resources.Available"] as String[];

				#region -- Remove unavailable projectors from the list
				int n = ldriverList.Length;
				for (int i = 0; i < n; i++)
				{
					if (!this.availableLasers.Contains(ldriverList[i]))
						this.availableLasers.Add(ldriverList[i]);
				}
			
				// availableLasers has the serial numbers of the available lasers
				// remove any availableLasers that are not in ldriverList
				bool found;
				string[] lList = this.GetAvailableProjectors();
				
				int numAvailablelasers = lList.Length;
				int numResources = ldriverList.Length;
				
				for (int k = 0; k < numAvailablelasers; k++)
				{
					found = false;

					for (int i = 0; i < numResources; i++)
					{
						if (lList[k] == ldriverList[i])
						{
							found = true;
							break;
						}
					}
				
					if (found == false)
						this.availableLasers.Remove(lList[k]);
				}

				FireProjectionStatusChangedEvent();
				#endregion
			}
		}

		
		#endregion	// LaserManager Management

		
		public int GetNumberofAvailableProjectors()
		{
			return this.availableLasers.Count;
		}


		public String[] GetAvailableProjectors()
		{
			String[] returnVal = new String[this.availableLasers.Count];
			for (int i = 0; i < this.availableLasers.Count; i++)
				returnVal[i] = this.availableLasers[i] as String;

			return returnVal;
		}


		public bool GetProjectorParentFrameName(String contextName, String projectorSerial, ref String frameName)
		{
			/*	Get the Context project which has projectorSerial
			 *	then get the name from Context which can be obtained from
			 */
			frameName = "";
			int projSetsSz = this.projSets.Count;
			for (int idx = 0; idx < projSetsSz; idx++)
			{
				ProjectorSet psElt = (ProjectorSet) this.projSets[idx];
				
				// We need to have a blank context name passed in.
				// Otherwise, our context name includes those square brackets which have been added to identify our list.
				// Move those off.
				String tmpUpdatedName = psElt.name;
				tmpUpdatedName = tmpUpdatedName.TrimStart('[');
				tmpUpdatedName = tmpUpdatedName.TrimEnd(']');

				if (tmpUpdatedName == contextName)
				{
					frameName = psElt.GetParentFrameName(projectorSerial);
					return true;
				}
			}

			return false;
		}


		public int GetNumberOfContexts()
		{
			return this.projSets.Count;
		}


		public bool GetContextName(int idx, ref String name)
		{
			ProjectorSet ps = this.projSets[idx] as ProjectorSet;
			name = ps.name;
			return true;
		}


		public int GetNumberOfProjectorsInProjectorSet(int idx)
		{
			ProjectorSet ps = this.projSets[idx] as ProjectorSet;
			return ps.Count;
		}


		public String[] GetProjectorNamesFromProjSet(int idx)
		{
			ProjectorSet ps = this.projSets[idx] as ProjectorSet;
			return ps.GetProjectorNames();
		}
	

		public int GetProjectorIndexFromName(string name)
		{
			foreach (ProjectorSet ps in this.projSets)
			{
				string[] names = ps.GetProjectorNames();
				int index = Array.IndexOf(names, name);
				if (index >= 0)
					return index;
			}
			return -1;
		}


		public bool AreTheseProjectorsAvailable(String[] projectorsToCheck)
		{
			foreach (string ptc in projectorsToCheck)
			{
				// FIND PROJECTOR
				bool foundIt = false;
				string aProj;

				for (int i = 0; i < this.availableLasers.Count; i++)
				{
					aProj = this.availableLasers[i] as String;
					if (ptc == aProj)
						foundIt = true;
				}

				// COULD NOT FIND PROJECTOR RETURN FALSE
				if (!foundIt)
					return false;
			}

			return true;
		}


		// This we would call when some function in one of the support DLLs want to cause some re-orientation.
		private void ProcessWaitingMessages()
		{
			System.Threading.Thread.Sleep(0);
		}

		
		public bool LeaseLasers(String[] serials, ref ArrayList leasedLasers)
		{
			ArrayList lasers = new ArrayList();

			try
			{
				foreach(string l in serials)
				{
					ILaser2D laser = this.manager.Lease(l) as ILaser2D;
					bool leaseFailed = (laser == null);
					if (leaseFailed)
					{
						if (MessageBox.Show(String.Format("Leasing Laser {0} failed.\nDo you want to try again?", l), "Laser Lease Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						{
							// Retry leasing the laser. This is due to failure on some PCs during lease.
							laser = this.manager.Lease(l) as ILaser2D;
							if (laser != null)
								leaseFailed = false;
						}
						else
						{
							if (MessageBox.Show(String.Format("Do you want to continue?", l), "Laser Lease Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
								continue;
							else
								return false;
						}

						// Couldn't lease the laser on the second attempt either.
						if (leaseFailed)
						{
							if (MessageBox.Show(String.Format("Leasing Laser {0} failed again.\nDo you want to continue?", l), "Laser Lease Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
								continue;
							else
								return false;
						}
					}
				
					if (laser != null)
					{
						// At this point, we have successfully leased the laser.
						// Change the number of instances only if each projector only has one instance.
						// This is a Parallel Projector capability dealing with multiple programs accessing the same projector.
						try
						{
							if ((laser as ParallelProjector).Instances == 1)
								(laser as ParallelProjector).MaxUsers = 20;
						}
						catch (System.Exception eMax)
						{
							MessageBox.Show(String.Format("LeaseLasers exception caught. message: " + eMax.Message), "Error Leasing Laser", MessageBoxButtons.OK, MessageBoxIcon.Hand);
							continue;
						}
					}

					lasers.Add(laser);
				}

				if (lasers.Count <= 0)
					return false;
			}
			catch(Exception exception)
			{
				MessageBox.Show(exception.Message, "Error Leasing Laser(s)", MessageBoxButtons.OK, MessageBoxIcon.Hand);

				foreach(Resource resource in lasers)
					resource.Dispose();

				return false;
			}
				
			#region Create 2D and then 3D Objects for leased Projectors
			ILaser2D[] myRealLaser = lasers.ToArray(typeof(ILaser2D)) as ILaser2D[];
		
			for (int i = 0; i < myRealLaser.Length; i++)
			{
				ILaser2D aLaser = myRealLaser[i];

				// Create the 3D object
				Laser3D laserObject = aLaser.CreateLocalObject(typeof(Laser3D), myRealLaser[i]) as Laser3D;
				leasedLasers.Add(laserObject);
			}
			#endregion
			return true;
		}

	
		public bool LeaseAllAvailableProjectors()
		{
			// Return value is a boolean
		
			// Leases every laser whose serial number is in availableLasers.
			// Return value will be false if there is a problem.
			ArrayList lasers = new ArrayList();

			try
			{
				string[] protemp = new string [availableLasers.Count];

				// Copy the available serial numbers here.
				for(int l = 0; l < availableLasers.Count; l++)
				{
					protemp[l] = availableLasers[l] as String;
				}

				// Lease the projectors
				foreach(string x in protemp)
				{
					ILaser2D laser = this.manager.Lease(x) as ILaser2D;
					if (laser != null)
					{						
						try
						{
							if ((laser as ParallelProjector).Instances == 1)
								(laser as ParallelProjector).MaxUsers = 2;
						}
						catch (System.Exception ex3) {}
							
						lasers.Add(laser);
					}
				}
			
				if (lasers.Count <= 0)
					return false;
			}
			catch(Exception exception)
			{
				MessageBox.Show(exception.Message, "Error Leasing Laser", MessageBoxButtons.OK, MessageBoxIcon.Hand);

				foreach(Resource resource in lasers)
					resource.Dispose();

				return false;
			}

			
			#region Create 2D and then 3D Objects
			// To make a 3D object, you pass the "this" of a 2D laser into a call to create local object for 3D projectors.
			// This returns a Laser3D object.
			ILaser2D[] myRealLaser = lasers.ToArray(typeof(ILaser2D)) as ILaser2D[];

			for (int i = 0; i < myRealLaser.Length; i++)
			{	
				ILaser2D aLaser = myRealLaser[i];

				// Create the 3D object
				// Note that we are not saving the leased laser 3D object. The user can call it
				// in GetAvailableProjectors, which returns the serial numbers of the projectors.
				Laser3D laserObject = aLaser.CreateLocalObject(typeof(Laser3D), myRealLaser[i]) as Laser3D;
			}
			#endregion

			return true;
		}

		
		#endregion	//	Projector Management

	
		#region Events
		// This handler simply passes the context name out to whomever the user happens to have handling the 
		// OnProjectionDone
		private void OnDisplayContextListChanged(Obratec.DataBinding.IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			// Our context name is [name], so removing the brackets converts it to a double containing the number
			ProjectorSet ps = sender as ProjectorSet;

			if (propertyPath == "ClippedOutObjects") // EVENT NOT USED RIGHT NOW
			{
			}			
			else if (propertyPath == "DistributedLists")
			{
				double name = 0.0;

				if (ps.name.Length > 0)
					Double.TryParse(ps.name.TrimStart('[').TrimEnd(']'), out name);

				FireDisplayContextListChangedEvent(name);
			}

			return;
		}
		#endregion


		#region Fire the event
		private void FireReadyEvent()
		{
			if (this.ReadyEvent != null)
				this.ReadyEvent(true);
		}


		private void FireProjectionStatusChangedEvent()
		{
			if (this.OnProjectionStatusChange != null)
				this.OnProjectionStatusChange(this.availableLasers.Count);
		}


		private void FireDisplayContextListChangedEvent(double contextName)
		{
			if (this.OnProjectionDone != null)
				this.OnProjectionDone(contextName);
		}

		// This not sent out from MiraTro. Rather, it is the client that sends it down through the DLL into
		// MiraTro to send it up to the client. The client uses this to clean up anything that
		// might have been set to true during the calibration loop.
		// Say for instance they are using the set of calibration points from a previous run for drift correction.
		public void SendCalPtsUp(double contextName, double projectorID)
		{
			FireCalPtsSentEvent(contextName, projectorID);
		}


		private void FireCalPtsSentEvent(double contextID, double projectorID)
		{
			if (this.OnCalPtsSent != null)
				this.OnCalPtsSent(contextID, projectorID);
		}
		
		#endregion

		#region Fire event to user to request an update of cal and drift pts
		public void FireProjectorDriftCalFailedEvent(string contextName, string projectorName)
		{
			if (this.OnProjectorDriftCalFailed != null)
				this.OnProjectorDriftCalFailed(contextName, projectorName);
		}
		#endregion


		#region Calibration

		public bool GetParameterSets(String[] projectors, int numProjectors, string contextID, ref vtProjectorParams[] projParams)
		{
			// Get the arrays set of projectors
			int index = -1;
			bool rval = this.IdentifyDisplayContext(contextID, ref index);
			if (rval == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			bool bRet = ps.GetParameterSets(ref projParams);
			
			return bRet;
		}

		
		public bool SetParameterSets(String[] projectorsInContext, int numProjectorsInContext, string contextID, vtProjectorParams[] projParams)
		{
			int index = -1;
			bool rval = this.IdentifyDisplayContext(contextID, ref index);
			if (rval == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
							
			return ps.SetParameterSets(projParams);
		}


		
		public void LoadLaserParameters(string serial, string paramFile)
		{
			foreach (ProjectorSet ps in this.projSets)
			{
				if (ps.VerifyProjector(serial))
					ps.LoadLaserParameters(serial, paramFile);
			}
		}


		private void LoadLinearityData(LaserGalvo galvoParam, string filename)
		{
			/* strfile -->
			//		intialcount, offset, scale
			//		DAC_voltage_old, DAC_voltage_new
			//		DAC_voltage_old, DAC_voltage_new
			//		etc....
			 */
			try
			{
				using (StreamReader inFile = new StreamReader(filename))
				{
					string strNumPat = @"(\d+\.?\d*|\.\d+)"; // pattern for numbers
					
					// get the header into a collection with three entries in it
					Match m = Regex.Match(inFile.ReadLine(), strNumPat);
					int Count = int.Parse(m.Value);
				
					m = m.NextMatch();
					double offsetScale = double.Parse(m.Value);
				
					m = m.NextMatch();
					double gainScale = double.Parse(m.Value);

					// x/y at the final destination need to be adjusted from that which is read in
					int[] oldValues =  new int[Count];
					int[] newValues = new int[Count];

					for (uint i = 0; i < Count; i++)
					{
						m = Regex.Match(inFile.ReadLine(), strNumPat);
						double val1 = double.Parse(m.Value);
					
						m = m.NextMatch();
						double val2 = double.Parse(m.Value);

						oldValues[i] = (int)((val1 - offsetScale) * gainScale + galvoParam.CenterPosition);
						newValues[i] = (int)((val2 - offsetScale) * gainScale + galvoParam.CenterPosition);
					}

					galvoParam.LinearityTable = new LinearityTable(oldValues, newValues, (int)galvoParam.MaximumPosition);
				}
			}
			catch(System.Exception ex)
			{
			}
		}
		
		
		private void LoadTimingData(LaserGalvo galvoParam, string filename)
		{
			/* strfile -->
			//		count of response values, scan rate (in counts)
			//		one response value per line
			*/
			using (StreamReader inFile = new StreamReader(filename))
			{
				const int timingBandwidth = 6650;

				// get the header form read-in
				string strNumPat = @"(\d+\.?\d*|\.\d+)"; // pattern for numbers
				Match m = Regex.Match(inFile.ReadLine(), strNumPat);

				// Get the number of entries in the responses
				int numResponses = int.Parse(m.Value);

				// Advance to the scan rate
				m = m.NextMatch();

				// Got the scan rate in counts.
				double sr = double.Parse(m.Value) / 2;

				double[] response = new double[numResponses];
					
				// Get all the data after the first header line
				for (uint i = 0; i < numResponses; i++)
					response[i] = double.Parse(inFile.ReadLine());

				galvoParam.ResponseTable = new ResponseTable(response, timingBandwidth, sr);
			}
		}


		/// <summary>
		/// This function takes the dynamic timing data and sets it for this laser.
		/// </summary>
		/// <param name="laser">The ILS2 projector</param>
		/// <param name="filename">A .dyn file or a SOAP serialized .xml file with the dynamic timing data</param>
		/// <returns>Boolean:  true for successful completion, false otherwise.</returns>
		private bool LoadDynTimingData(ILaser2D laser, string filename)
		{
			DynTimingData data = null;

			try
			{
				if (filename.EndsWith(".dyn"))
				{
					using (StreamReader sr = new StreamReader(filename))
					{
						data = DynamicTimingTable.Load(sr);
					}
				}
				else if (filename.EndsWith(".xml"))
				{
					using (Stream stream = System.IO.File.Open(filename, FileMode.Open))
					{
						SoapFormatter formatter = new SoapFormatter();
						data = formatter.Deserialize(stream) as DynTimingData;
					}
				}
			}
			catch (System.Exception ex)
			{
				// File can't be opened, doesn't match format, etc.
			}

			if (data != null)
				laser.DynTiming = data;

			return !(data == null);
		}


		private bool VerifyValidPersistedParameters(string serial, ref string errString)
		{
			return true;
		}
		#endregion

		#region  Projection
		public int AddDisplayContext(String[] projectors, string contextID, int numProjectors, bool overLapped, String[] projectorsWithFrames, int numProjectorsWithFrames, String[] framesForProjectors, int numFrames)
		{
			int rvalue = -1;

			try
			{
				// Lease the projectors back from available serial numbers using a temporary ArrayList
				ArrayList leasedLasers = new ArrayList();

				// Get the list of leased lasers
				if (LeaseLasers(projectors, ref leasedLasers) == false)
				{
					return -1;
				}

				if (leasedLasers.Count <= 0)
					return -1;

				// Create a projSet which has a name of the index of the context (used during Add to create new index)
				ProjectorSet newProjSet = new ProjectorSet(this);

				// Name this projector set by the corresponding source...
				newProjSet.name = contextID;
				newProjSet.AddRange(leasedLasers.ToArray(typeof(Laser3D)) as Laser3D[]);

				// Register our method here to allow user to be informed when Obratec CoreInterface thinks
				// the user should get info about a new list of projections completed.
				newProjSet.PropertyChanged += new Obratec.DataBinding.ChangedEventHandler(OnDisplayContextListChanged);

				// Add parentFrameNames array information...
				newProjSet.parentFrameNames = new String[newProjSet.Count];
				for (int l = 0; l < newProjSet.Count; l++)
				{
					newProjSet.parentFrameNames[l] = "WORLD";
				}

				if (overLapped)
				{
					newProjSet.Distributor = new OverlappedDisplayDistributor();
				}
				else
				{
					// This is the standard case
					newProjSet.Distributor = new NormalDisplayDistributor();
				}
			
				// Save context as "index" using Add
				rvalue = this.projSets.Add(newProjSet);
			}
			catch (System.Exception ex9)
			{
				return -1;
			}

		
			//::################################################################################################
			//::As ProjectionSets are initialized, Add a Click Event Handler to each Projector to handle calibration
			//::################################################################################################

			DisplayContext context = this.projSets[rvalue] as DisplayContext;

			#region -------------
			ProjectorSet tmContext = this.projSets[rvalue] as ProjectorSet;


			//::########################
			//::Models
			//::########################
		
			for (int i = 0; i < numProjectors; i++)
			{
				if (tmContext.VerifyProjector(projectors[i]) == false)
				{
					MessageBox.Show(string.Format("Projector {0} is not a member of this context.", projectors[i]), "Error Adding Model Change Event Handler");
					continue;
				}

				try
				{
					ILaser3D foundLaser = context[projectors[i]];
					foundLaser.PropertyChanged += Obratec.DataBinding.ChangedEventHandlerShim.Create(new Obratec.DataBinding.ChangedEventHandler(tmContext.LaserChangedHandler));
				}
				catch (System.Exception ex3)
				{
				}
			}

			//::########################
			//::Frames
			//::########################
		
			for (int i = 0; i < numProjectorsWithFrames; i++)
			{
				if (tmContext.VerifyProjector(projectorsWithFrames[i]) == false)
				{
					MessageBox.Show(string.Format("Projector {0} is not a member of this context.", projectorsWithFrames[i]), "Error Adding Frame");
					continue;
				}

				try
				{
					ILaser2D a2DLaser = context[projectorsWithFrames[i]].Laser2D;

					// Here we simply need to create a frame and add a changed event handler to that frame
					// for frames, we won't be doing any setting so don't add a set frame method!
					if (a2DLaser.ProjectorFrame == null)
					{
						ILaserFrame tmp3DFrames = a2DLaser.AddFrame();
					
						// For each projector, create an identity X-Form here and send it down.
						Obratec.CoreLaser.Calibration.Transform identityX = new Obratec.CoreLaser.Calibration.Transform(new Coord3D(1, 0, 0), new Coord3D(0, 1, 0), new Coord3D(0, 0, 1), new Coord3D(0, 0, 0));
						context[projectorsWithFrames[i]].SetUserToolTransform(identityX.Direction, identityX.Translation);

						tmp3DFrames.PropertyChanged += Obratec.DataBinding.ChangedEventHandlerShim.Create(new Obratec.DataBinding.ChangedEventHandler(tmContext.FrameChangedHandler));
					}
				}
				catch (System.Exception ex3)
				{
				}
			}

			#endregion

			//::############
			//::Start ILS Setup
			//::############
			try
			{
				tmContext.InitializeForPointOfFocusEventStorage();
			}
			catch (System.Exception ex2)
			{
			}

			return rvalue;
		}


		// To remove projectors from the context, remove the entire context and recreate it.
		public bool RemoveDisplayContext(String[] projectors, int numProjectors, string contextID)
		{
			// Remove this ILS from its DC
			ArrayList projectorsToRemove = new ArrayList();
			for (int i = 0; i < numProjectors; i++)
			{
				projectorsToRemove.Add(projectors[i]);
			}

			// If you are not removing any of these projectors from this list, remove the entire context from the array
			if (projectorsToRemove.Count <= 0)
			{
				// Remove the entire context here!
				try
				{
					foreach (ProjectorSet ps in projSets)
					{
						ps.PropertyChanged -= new Obratec.DataBinding.ChangedEventHandler(OnDisplayContextListChanged);
						ps.Dispose();
					}

					projSets.Clear();
				}
				catch (System.Exception ex0)
				{
					return false;
				}

				return true;
			}


			// Iterate through display contexts and remove each one with this context name.
			bool goLooping = true;
			
			int foundIndex;
			ProjectorSet ps3;
			while (goLooping == true)
			{
				foundIndex = -1;
				goLooping = IdentifyDisplayContext(contextID, ref foundIndex);
				if (goLooping == false)
					break;

				try
				{
					ps3 = this.projSets[foundIndex] as ProjectorSet;

					ps3.PropertyChanged -= new Obratec.DataBinding.ChangedEventHandler(OnDisplayContextListChanged);
					ps3.Dispose();
					this.projSets.RemoveAt(foundIndex);
				}
				catch (System.Exception ex0)
				{
					return false;
				}
			}

			return true;
		}

		

		public bool SetupDisplayContext(int idx)
		{
			if (idx < 0 || idx >= this.projSets.Count)
			{
				return false;
			}

				// Call the setup ILS function in the specific projectionSet
			ProjectorSet ps = this.projSets[idx] as ProjectorSet;


			if (ps.Setup() == true)
			{
				FireReadyEvent();
				return true;
			}

			return false;
		}

		// Simple case if we only have a context name.
		public bool IdentifyDisplayContext(String contextID, ref int index)
		{
			for (int idx = 0; idx < this.projSets.Count; idx++)
			{
				ProjectorSet projSet = this.projSets[idx] as ProjectorSet;
				if (projSet.name.Equals(contextID))
				{
					index = idx;
					return true;
				}
			}

			return false;
		}

		//Assumes no repeating projector names.
		public bool IdentifyDisplayContext(String[] projectors, int numProjectors, ref int index)
		{
			ArrayList projectorsToLookFor = new ArrayList();
			for (int i = 0; i < numProjectors; i++)
			{
				projectorsToLookFor.Add(projectors[i]);
			}

			// Find the projector set which matches these projectors
			for (int idx = 0; idx < this.projSets.Count; idx++)
			{
				ProjectorSet projSet = this.projSets[idx] as ProjectorSet;
				if (projSet.Matches(projectorsToLookFor))
				{
					index = idx;
					return true;
				}
			}

			return false;
		}


		// Uses target sets rather than calPts stored directly
		// in the ProjectorSet items' Model objects.
		public bool CalibrateProjectorsUsingILSPtSets(bool forceManualCal
			                                         , String[] projectorsInContext
													 , int numProjectorsInContext
													 , string contextID
													 , String[] projectorsToCal
													 , int numProjectorsToCal
													 , ArrayList calPtSets
													 , ArrayList calPtSetSizes
				                                     , vtTransform[] xForms
													 , ref ProjectorCal[] projCals
													 )
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;

			return ps.CalibrateProjectorsUsingILSPtSets(forceManualCal, projectorsToCal, numProjectorsToCal, calPtSets, calPtSetSizes, xForms, ref projCals);
		}
		
		
		public bool CalibrateProjectorsUsingPts(String[] projectorsInContext
			                            , int numProjectorsInContext
										, string contextID
										, String[] projectorsToSet
										, int numProjectorsToSet
										, vtTransform[] xForms
										, ArrayList calPtSets
										, ArrayList calPtSetSizes
										, String[] obratecCalFiles
										, ref ProjectorCal[] projCals)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;

			return ps.AutoCalibrateUsingPts(projectorsToSet, numProjectorsToSet, xForms, calPtSets, calPtSetSizes, obratecCalFiles, ref projCals);
		}


		public bool CalibrateProjectorsUsingPts(String[] projectors, int numProjectors, string contextID, vtCalPt[] calPts, int calPtSz)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;

				return ps.AutoCalibrateUsingPts(calPts, calPtSz);
			}
			return false;
		}

		// This new version uses calibration target locations and and model.. all
		// of which should be updated to events in ProjectorSet.
		public bool GetProjectorCalPtsAndModel(String[] projectorsInContext
			                                , int numProjectorsInContext
											, string contextID
											, String projector
											, ref vtCalPt[] calPts
											, ref vtTransform xform)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;

			return ps.GetProjectorCalPtsAndModel(projector, ref calPts, ref xform);
		}


		public bool CalibrateProjectorsUsingObratecCalFiles(String[] projectorsInContext, int numProjectorsInContext, string contextID, String[] projectorsToSet, int numProjectorsToSet, String[] obratecCalFiles, bool forceManualCal )
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;

			return ps.CalibrateProjectorsUsingObratecCalFiles(projectorsToSet, numProjectorsToSet, obratecCalFiles, forceManualCal);
		}

		public bool PopManualCalibrationForm(String[] projectorsInContext, int numProjectorsInContext, string contextID, String serial, ref bool saveiLScalPts)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			string statusText = "";
			return ps.PopManualTargetLocationForm(serial, ref statusText, ref saveiLScalPts);
		}


		public bool RemoveProjectorsDriftTargets(string[] projectorsInContext, int numProjectorsInContext, string contextID, String serial)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.RemoveProjectorsDriftTargets(serial);
		}


		public bool SetDriftCheckerPaused(String[] projectorsInContext,	int numProjectorsInContext,	string contextID, bool pauseState)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			ps.DriftChecker.Paused = pauseState;
			return true;
		}


		// Uses target set parameters.
		public bool SetCalAndDriftTargets(string[] projectorsInContext
			                         , int numProjectorsInContext
									 , string contextID
									 , string[] projectorsToSet
									 , int numProjectorsToSet
									 , ArrayList calPtSets
									 , ArrayList calPtSetSizes
									)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.SetCalAndDriftTargets(projectorsToSet, numProjectorsToSet, calPtSets, calPtSetSizes);
		}

		
		// Calls the ProjectorSet's update cal and drift targets from the model
		// for whole ProjectorSets.
		public void UpdateCalAndDriftTargetsUsingModel(String[] projectorsInContext
			                                          , int numProjectorsInContext
													  , string contextID
													  )
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			for (int i = 0; i < ps.Count; i++)
			{
				ps.UpdateCalTargetsUsingModel(ps[i].Laser2D.SerialNumber);
				ps.UpdateDriftTargetsUsingModel(ps[i].Laser2D.SerialNumber);
			}
		}


		public bool GetProjectorStatus(String[] projectorsInContext
			                            , int numProjectorsInContext
										, string contextID
										, String projectorToCheck
										, ref bool isModelValid
										, ref double temperature
										, ref double worstError
										, ref double laserOnTime)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.GetProjectorStatus(projectorToCheck, ref isModelValid, ref temperature, ref worstError, ref laserOnTime);
		}


		public bool GetProjectorModelState(String[] projectorsInContext, int numProjectorsInContext, string contextID, String projectorToCheck, ref bool isModelValid)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.GetProjectorModelState(projectorToCheck, ref isModelValid);
		}
		

		public bool GetProjectorReportInfo(String[] projectorsInContext
			                                , int numProjectorsInContext
											, string contextID
											, String projectorToCheck
											, ref string status
											, ref string dateOfManufacture
											, ref string galvoXSerial
											, ref string galvoYSerial
											, ref string tempC
											, ref string tempF
											, ref string runningTime

		)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.GetProjectorReportInfo(projectorToCheck
										   , ref status
										   , ref dateOfManufacture
										   , ref galvoXSerial
										   , ref galvoYSerial
										   , ref tempC
										   , ref tempF
										   , ref runningTime
				);
		}


		public bool GetCalibrationReportInfo(String[] projectorsInContext
			                                , int numProjectorsInContext
											, string contextID
											, String projectorToCheck
											, ref vtCalReportPt[] reportPts
											, ref vtTransform transform
											, ref vtProjectorParams paramSet
		)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.GetCalibrationReportInfo(projectorToCheck
										     , ref reportPts
											 , ref transform
											 , ref paramSet );
		}


		public bool TargetCheck(String[] projectorsInContext
			                  , int numProjectorsInContext
							  , string contextID
							  , String[] projectorsToCheck
							  , int numProjectorsToCheck
							  , ArrayList chkPtSets
							  , ArrayList chkPtSetSizes
			                  , int iterations
							  , double upperSpecLimit
							  , string outPath
							  , ref double stdDev
							  , ref double max
							  , ref double cpk
							  , ref string targId
		)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.TargetCheck(projectorsToCheck, numProjectorsToCheck, chkPtSets, chkPtSetSizes, iterations, upperSpecLimit, outPath, ref stdDev, ref max, ref cpk, ref targId);
		}


		public bool GetTransforms(String[] projectors, int numProjectors, string contextID, ref vtTransform[] xForms, bool autoUpdate)
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.GetTransforms(ref xForms, autoUpdate);
		}


		public bool SetTransforms(String[] projectors
			                    , int numProjectors
								, string contextID
								, vtTransform[] xForms
								, bool forProjection)
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.SetTransforms(projectors, numProjectors, xForms, forProjection);
		}


		public bool SetTransforms(String[] projectorsInContext
			                    , int numProjectorsInContext
								, string contextID
							    , String[] projectorsToSet
								, int numProjectorsToSet
								, vtTransform[] xForms
								, bool forProjection)
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.SetTransforms(projectorsToSet, numProjectorsToSet, xForms, forProjection);
		}



		public bool BeginDisplayListUpdate(String[] projectors, int numProjectors, string contextID)
		{
			int index = -1;
			if (this.IdentifyDisplayContext(contextID, ref index))
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;

				return ps.BeginDisplayListUpdate();
			}
			return false;
		}


		public bool EndDisplayListUpdate(String[] projectors, int numProjectors, string contextID)
		{
			int index = -1;
			if (this.IdentifyDisplayContext(contextID, ref index))
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;

				return ps.EndDisplayListUpdate();
			}
			return false;
		}


		// Remove a projected Object from list.
		public bool RemoveProjectedObjectFromDisplayList(String[] projectors, int numProjectors, string contextID, int projectedObjectID)
		{
			// Collect array list for these projectors
			ArrayList someLasers = new ArrayList();
			for (int i = 0; i < numProjectors; i++)
			{
				someLasers.Add(projectors[i]);
			}

			// If projectors has no numbers in it, populate the array list with all available laser serials.
			if (someLasers.Count <= 0)
			{
				projectors = this.GetAvailableProjectors();
				foreach (string aLas in projectors)
				{
					someLasers.Add(aLas);
				}
			}

			// Collect context... gotta have it
			ProjectorSet ps;
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue)
			{
				ps = this.projSets[index] as ProjectorSet;
			}
			else
				return false;

			return ps.RemoveProjectedObject(projectedObjectID);
		}

		// Remove last object added from a list of projected objects.
		public bool RemoveLastProjectedObjectFromDisplayList(String[] projectors, int numProjectors, string contextID)
		{
			// Collect array list for these projectors
			ArrayList someLasers = new ArrayList();
			for (int i = 0; i < numProjectors; i++)
			{
				someLasers.Add(projectors[i]);
			}

			// If projectors has no numbers in it, populate the array list with all available laser serials.
			if (someLasers.Count <= 0)
			{
				projectors = this.GetAvailableProjectors();
				foreach (string aLas in projectors)
				{
					someLasers.Add(aLas);
				}
			}

			// Collect context... gotta have it
			ProjectorSet ps;
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue)
			{
				ps = this.projSets[index] as ProjectorSet;
			}
			else
				return false;


			return ps.RemoveLastProjectedObject();
		}


		// Adds the polygons as one projected object to the display list of the context.
		public bool AddPolygonsToDisplayList(String[] projectors,
			                                 int numProjectors,
											 string contextID,
											 ArrayList polygons, // array of what we are trying to project
											 bool clearExistingList,
											 ref int ID)
		{
			// The purpose of this code is to collect all laser serial numbers in some list
			// Proceed to add the laser polygons to the display list
			ArrayList someLasers = new ArrayList();
			for (int i = 0; i < numProjectors; i++)
			{
				someLasers.Add(projectors[i]);
			}

			// If projectors array is empty, add all available projectors to the array.
			if (someLasers.Count <= 0)
			{
				projectors = this.GetAvailableProjectors();
				foreach (string aLas in projectors)
				{
					someLasers.Add(aLas);
				}
			}


			// Collect context... gotta have it
			ProjectorSet ps;
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue)
			{
				ps = this.projSets[index] as ProjectorSet;
			}
			else
				return false;

			// Create object to hold polygons.
			Object3D polygonObject = new Object3D(polygons.ToArray(typeof(IPolygon3D)) as IPolygon3D[]);

			polygonObject.ErrorTolerance = ps.polygonErrorTolerance;
			ArrayList temp = new ArrayList(1);
			temp.Add(polygonObject); // This is an array of objects to project!!
			bool rval = ps.AddPolygonsToDisplayList(temp, clearExistingList, ref ID);
			ps.TraceProjectedObjectsHashTable();

			return rval;
		}


		public IPolygon3D[] GetProjectedPolygonsFromDisplayList(String[] projectors, int numProjectors, string contextID)
		{
			ProjectorSet ps;
			int index = -1;
			ArrayList someLasers = new ArrayList();
			for (int i = 0; i < numProjectors; i++)
			{
				someLasers.Add(projectors[i]);
			}

			IPolygon3D[] empty = new IPolygon3D[0];

			if (someLasers.Count <= 0)
				return empty;

			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue)
			{
				ps = this.projSets[index] as ProjectorSet;
			}
			else
				return empty;


			IDictionary distLists = ps.DistributedLists;

			int numPolygons = 0;
			foreach (ILaser3D aLas3d in ps)
			{
				if (aLas3d.Model.Valid != true)
					continue;

				IObject3D[] objects = distLists[aLas3d.Laser2D.SerialNumber] as IObject3D[];
				if (objects != null)
				{
					foreach (IObject3D o3d in objects)
					{
						numPolygons += o3d.Count;
					}
				}
			}

			if (numPolygons <= 0)
				return empty;

			IPolygon3D[] polList = new IPolygon3D[numPolygons];
			int numPols = 0;

			foreach (ILaser3D aLas3d in ps)
			{
				if (aLas3d.Model.Valid != true)
					continue;

				IObject3D[] objects = distLists[aLas3d.Laser2D.SerialNumber] as IObject3D[];
				if (objects != null)
				{
					// Go through list, adding each object to its corresponding collection.
					foreach (IObject3D o3d in objects)
					{
						foreach (IPolygon3D p3d in o3d)
						{
							polList[numPols] = p3d;
							numPols++;
						}
					}
				}
			}
			return polList;
		}


		public bool PauseProjection(string[] projectorsInContext
			                      , int numProjectorsInContext
			                      , string contextID
			                      , String[] projectorsToPause
			                      , int numProjectorsToPause)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(projectorsInContext, numProjectorsInContext, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.PauseProjection(projectorsToPause, numProjectorsToPause);
		}

		public bool ResumeProjection(String[] projectorsInContext
			                      , int numProjectorsInContext
								  , string contextID
								  , String[] projectorsToResume
								  , int numProjectorsToResume)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.ResumeProjection(projectorsToResume, numProjectorsToResume);
		}


		public bool ClearAllProjection()
		{
			bool rvalue = true;
			for (int idx = 0; idx < this.projSets.Count; idx++)
			{
				try
				{
					ProjectorSet ps = this.projSets[idx] as ProjectorSet;
					ps.ClearDisplayList();
				}
				catch (System.Exception ex0)
				{
					rvalue = false;
				}
			}

			return rvalue;
		}


		// Fails gracefully if sets are not existent.
		public void ClearDisplayList(String[] projectors, int numProjectors, string contextID)
		{
			ProjectorSet ps;
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue)
			{
				ps = this.projSets[index] as ProjectorSet;
			}
			else
				return;

			ps.ClearDisplayList();
		}

		// Add text to a display list.
	// xPos, yPos, xSize, ySize in range [0,10000] to represent character size/locations in clipping plane
		public bool AddTextToDisplayList(String[] projectors, int numProjectors, string contextID, string text, double xPos, double yPos, double xSize, double ySize, bool alwaysShowText, ref int ID)
		{
			ProjectorSet ps;
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue)
			{
				ps = this.projSets[index] as ProjectorSet;
			}
			else
				return false;
			
			bool rval = ps.AddTextToDisplayList(text, xPos, yPos, xSize, ySize, alwaysShowText, ref ID);
			if (rval)
				ps.TraceProjectedObjectsHashTable();

			return rval;
		}

		public bool AddTextToDisplayList(String[] projectors, int numProjectors, string contextID, string text, Obratec.Coordinates.ICoord3D origin, Obratec.Coordinates.ICoord3D xPoint, Obratec.Coordinates.ICoord3D yPoint, bool alwaysShowText, ref int ID)
		{
			ProjectorSet ps;
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue)
			{
				ps = this.projSets[index] as ProjectorSet;
			}
			else
				return false;
			
			bool rval = ps.AddTextToDisplayList(text, origin, xPoint, yPoint, alwaysShowText, ref ID);
			if (rval)
				ps.TraceProjectedObjectsHashTable();

			return rval;
		}


		public bool ShowTargetLocations(String[] projectorsInContext
			                            , int numProjectorsInContext
										, string contextID
										, String[] projectorsToShow
										, int numProjectorsToShow
										, ArrayList ptSets
			                            , ArrayList ptSetSizes
						                , bool showNames
										, vtTransform[] xForms)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			string filename = "";
			return ps.ShowTargetLocations(projectorsToShow, numProjectorsToShow, ptSets, ptSetSizes, showNames, xForms, ref filename);
		}


		public bool ShowProjectionArea(String[] projectorsInContext, int numProjectorsInContext, string contextID, String[] projectorsToShow, int numProjectorsToShow, bool showCenterCross)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			foreach (string projector in projectorsToShow)
			{
				ps.ShowArea(projector, showCenterCross);
			}
			return true;
		}


		public bool ProjectMenu(String[] projectorsInContext
			                  , int numProjectorsInContext
							  , string contextID
							  , string projector
							  , string menuFile
							  , vtTransform xform
							  , ref string selection
							  , bool simulation)
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			return ps.ProjectMenu(projector, menuFile, xform, ref selection, simulation);
		}


		// If you ignore this reference, don't include this projector's transformation data in distance scaling/dimming equations
		public bool SetProjectorIgnorePoorPositionReference(String[] projectorsInContext
			                               , int numProjectorsInContext
										   , string contextID
										   , string projectorToSet
										   , bool ignorePoorPosRef)
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			if (ps.VerifyProjector(projectorToSet) == false)
			{
				MessageBox.Show(string.Format("Could not verify projector {0}.", projectorToSet), "Ignore Poor Position Reference error");
				return false;
			}

			return ps.SetProjectorIgnorePoorPositionReference(projectorToSet, ignorePoorPosRef);
		}


		public bool SetContextOverlappedMode(String[] projectors
			                               , int numProjectors
										   , string contextID
			                               , bool overLapped)
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == true)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;

				try
				{
					if (overLapped)
					{
						if (ps.Distributor is NormalDisplayDistributor)
							ps.Distributor = new OverlappedDisplayDistributor();
					}
					else
					{
						if (ps.Distributor is OverlappedDisplayDistributor)
							ps.Distributor = new NormalDisplayDistributor();
					}
				}
				catch(System.Exception exUnable)
				{
					return false;
				}

				return true;
			}
			else
				return false;
		}


		public bool SetContextDistributeTextByClosestLaser(String[] projectors
			                               , int numProjectors
										   , string contextID
			                               , bool bestSight)
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == true)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;

				try
				{
					if (bestSight)
					{
						if (ps.Distributor is NormalDisplayDistributor)
							ps.Distributor = new OverlappedDisplayDistributor();

						OverlappedDisplayDistributor ovd = ps.Distributor as OverlappedDisplayDistributor;
						ovd.DistributeTextByClosestLaser = true;
					}
					else
					{
						if (ps.Distributor is OverlappedDisplayDistributor)
						{
							// We call this if we were in overlapped mode before and are going back to normal mode
							OverlappedDisplayDistributor ovd = ps.Distributor as OverlappedDisplayDistributor;
							ovd.DistributeTextByClosestLaser = false;
						}
					}
				}
				catch(System.Exception exUnable)
				{
					return false;
				}

				return true;
			}
			else
				return false;
		}


		public bool SetContextDriftIntervals(String[] projectors
			                               , int numProjectors
										   , string contextID
										   , int nonFrameInterval
										   , int frameInterval)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == true)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;
				return ps.SetContextDriftIntervals(nonFrameInterval, frameInterval);
			}
			else
				return false;
		}


		public bool SetContextProjectionTolerances(String[] projectors
			                               , int numProjectors
										   , string contextID
										   , double polygonTol
										   , double textTol
										   , double menuTol
										   )
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == true)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;
				return ps.SetContextProjectionTolerances(polygonTol, textTol, menuTol);
			}
			else
				return false;
		}


		public bool SetContextDriftAndCalTolerances(String[] projectors
			                               , int numProjectors
										   , string contextID
										   , double driftTol
										   , double calTol)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == true)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;
				return ps.SetContextDriftAndCalTolerances(driftTol, calTol);
			}
			else
				return false;
		}



		public bool SetContextFineSearchOption(String[] projectors
			                                 , int numProjectors
											 , string contextID
											 , bool slowScan)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == true)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;
				return ps.SetContextFineSearchOption(slowScan);
			}
			else
				return false;
		}


		public bool SetContextTargetSearchParameters(String[] projectors
										             , int numProjectors
													 , string contextID
													 , double boxRadius
													 , double estimatedDistance 
													 )
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == true)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;
				return ps.SetContextTargetSearchParameters(boxRadius, estimatedDistance);
			}
			else
				return false;
		}


		public bool SetContextIgnoreFailedAutoCal(String[] projectors, int numProjectors, string contextID, bool ignoreFailedAutoCal)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == true)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;
				ps.SetContextIgnoreFailedAutoCal(ignoreFailedAutoCal);
				return true;
			}
			else
				return false;
		}


		public bool GetContextIgnoreFailedAutoCal(String[] projectors, int numProjectors, string contextID, ref bool isInoreFailedAutoCal)
		{
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == true)
			{
				ProjectorSet ps = this.projSets[index] as ProjectorSet;
				isInoreFailedAutoCal = ps.GetContextIgnoreFailedAutoCal();
				return true;
			}
			else
				return false;
		}


		public bool SetProjectorClippingPlanes(String[] projectorsInContext
			                                 , int numProjectorsInContext
											 , string contextID
											 , string projectorToSet
											 , ArrayList planeSets)
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			if (ps.VerifyProjector(projectorToSet) == false)
			{
				MessageBox.Show(string.Format("Could not verify projector {0}.", projectorToSet), "Set Clipping Planes Error");
				return false;
			}

			Obratec.CoreLaser.Projection.Clipping.ManualClipper[] clippers = new Obratec.CoreLaser.Projection.Clipping.ManualClipper[planeSets.Count];
			for (int idx = 0; idx < planeSets.Count; idx++)
			{
				Obratec.CoreLaser.Projection.Clipping.ClippingPlane cpln = planeSets[idx] as Obratec.CoreLaser.Projection.Clipping.ClippingPlane;
				Obratec.CoreLaser.Projection.Clipping.ClippingBoundary cpbnd = new Obratec.CoreLaser.Projection.Clipping.ClippingBoundary();
			
				cpbnd.Add(cpln);

				// Create clipper and cache it in an array
				Obratec.CoreLaser.Projection.Clipping.ManualClipper tmpMnCl = new Obratec.CoreLaser.Projection.Clipping.ManualClipper(cpbnd);
				clippers[idx] = tmpMnCl;
			}

			// Add the set of manual clippers to the projector.
			Obratec.CoreLaser.Projection.Projection3D.ILaser3D tmpLaser = ps[projectorToSet];

			// Replace the other clippers in the projector structure.
			tmpLaser.AddManualClippers(clippers, true);

			return true;
		}


		public bool SetProjectorClippingPlanesWithPtSets(String[] projectorsInContext
			                                 , int numProjectorsInContext
											 , string contextID
											 , string projectorToSet
											 , ArrayList planePtSets
											 , ArrayList planePtSetSizes )
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			if (ps.VerifyProjector(projectorToSet) == false)
			{
				MessageBox.Show(string.Format("Could not verify projector {0}.", projectorToSet), "Set Clipping Planes w/pt. set Error");
				return false;
			}

			Obratec.CoreLaser.Projection.Clipping.ManualClipper[] clippers = new Obratec.CoreLaser.Projection.Clipping.ManualClipper[planePtSets.Count];
			for (int idx = 0; idx < planePtSets.Count; idx++)
			{
				int ptSz = (int) planePtSetSizes[idx];
				Obratec.Coordinates.Coord3D[] workingPtSet = new Obratec.Coordinates.Coord3D[ptSz];
				workingPtSet = planePtSets[idx] as Obratec.Coordinates.Coord3D[];

				Obratec.CoreLaser.Projection.Clipping.ClippingPlane cpln = new Obratec.CoreLaser.Projection.Clipping.ClippingPlane(workingPtSet);
				Obratec.CoreLaser.Projection.Clipping.ClippingBoundary cpbnd = new Obratec.CoreLaser.Projection.Clipping.ClippingBoundary();
			
				cpbnd.Add(cpln);

				// Create clipper and cache it in an array
				Obratec.CoreLaser.Projection.Clipping.ManualClipper tmpMnCl = new Obratec.CoreLaser.Projection.Clipping.ManualClipper(cpbnd);
				clippers[idx] = tmpMnCl;
			}

			// Add the set of manual clippers to the projector.
			Obratec.CoreLaser.Projection.Projection3D.ILaser3D tmpLaser = ps[projectorToSet];

			// Replace the other clippers in the projector structure.
			tmpLaser.AddManualClippers(clippers, true);

			return true;
		}

		// Use when the default parameters are measured off spec.
		// Pass in here the Focal Distance of the desired focused laser beam, and a tolerance indicating
		// the maximum error allowed. A/F mechanism will be moved until it approaches focalDistance to
		// getting a move total less than or equal to the tolerance passed in. When that occurs, we
		// save the new tolerance to use as a cap in the expression coming.
		public int SetProjectorAutoFocusParams(String[] projectorsInContext
			                                 , int numProjectorsInContext
											 , string contextID
											 , string projectorToSet
											 , double focalDistance
											 , double tolerance)
		{
			// Go through a reidentification routine here to make sure the sequence occured.
			int index = -1;
		
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return (int) autoFocus.hardwareProblem;

			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			if (ps.VerifyProjector(projectorToSet) == false)
			{
				MessageBox.Show(string.Format("Could not verify projector {0}.", projectorToSet), "Set Auto-Focus Params Error");
				return (int) autoFocus.hardwareProblem;
			}

			// Get the A/F mechanism of this projector.
			Obratec.CoreLaser.Projection.Projection3D.ILaser3D tmpLaser = ps[projectorToSet];
			Obratec.CoreLaser.Lasers.ILaser2D tmpLaser2d = tmpLaser.Laser2D;
			Obratec.CoreLaser.Lasers.IBeamAutoFocus af = tmpLaser2d.BeamAutoFocuser;
		
			// cache the param for the desired focal distance
			double beamFocusDistance = focalDistance;
		
			// cache the tolerance as well
			double paraFocusTolerance = tolerance;
		
			// Try getting the af mechanism
			bool hasAFmechanism = af.HasBeamAutoFocus;
				
			// Branching structure
			if (hasAFmechanism == false)
				return (int) autoFocus.notSupported;

			try
			{
				// Query the current focal distance
				double actualDistance = af.GetBeamFocusDistance();

				// If the focal distance is within the tolerance of the desired focus, update tolerance and return
				if (System.Math.Abs(actualDistance - beamFocusDistance) <= paraFocusTolerance)
				{
					// Move was within the desired tolerance. Save the tolerance for use during the auto-focus call.
					ps.autoFocusDistanceTolerance = paraFocusTolerance;

					return (int) autoFocus.success;
				}

				// Move to the desired focal distance
				double newActualDistance = af.SetBeamFocusDistance(beamFocusDistance);

				// If the actual distance is not within the tolerance of our desired distance, tell the client that we weren't able to make a go of it.
				if (System.Math.Abs(newActualDistance - beamFocusDistance) > paraFocusTolerance)
					return (int) autoFocus.outOfRange;
			}
			catch
			{
				return (int) autoFocus.hardwareProblem;
			}

			return (int) autoFocus.success;
		}


		// To query the projectors Auto-focus settings
		public int GetProjectorAutoFocusParams(String[] projectorsInContext
			                                 , int numProjectorsInContext
											 , string contextID
											 , string projectorToSet
											 , ref double focalDistance
											 , ref double tolerance)
		{
			// Go through a reidentification routine here to make sure the sequence occured
			int index = -1;
		
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return (int) autoFocus.hardwareProblem;

			// --- From index and projector set name, we get ProjectorSet
			ProjectorSet ps = this.projSets[index] as ProjectorSet;
			if (ps.VerifyProjector(projectorToSet) == false)
			{
				MessageBox.Show(string.Format("Could not verify projector {0}.", projectorToSet), "Get Auto-Focus Params Error");
				return (int) autoFocus.hardwareProblem;
			}

			// Get the A/F mechanism of this projector, in two parts
			Obratec.CoreLaser.Projection.Projection3D.ILaser3D tmpLaser = ps[projectorToSet];
			Obratec.CoreLaser.Lasers.ILaser2D tmpLaser2d = tmpLaser.Laser2D;
			Obratec.CoreLaser.Lasers.IBeamAutoFocus af = tmpLaser2d.BeamAutoFocuser;
		
		
			// Try getting the af mechanism
			bool hasAFmechanism = af.HasBeamAutoFocus;
				
			// Branching structure
			if (hasAFmechanism == false)
				return (int) autoFocus.notSupported;

			try
			{
				// Query the current focal distance
				focalDistance = af.GetBeamFocusDistance();
				tolerance = ps.autoFocusDistanceTolerance;
			}
			catch
			{
				return (int) autoFocus.hardwareProblem;
			}

			return (int) autoFocus.success;
		}
		
		
		// To query the last point of focus of a projector.
		public bool GetLastPointOfFocus(String[] projectorsInContext
			                                 , int numProjectorsInContext
											 , string contextID
											 , String projector
											 , ref double x
											 , ref double y
											 , ref double z
											 , ref bool valid
											 , ref int ageInSeconds)
		{
			// Go through a reidentification routine here to make sure the sequence occured
			int index = -1;
		
			bool returnValue = this.IdentifyDisplayContext(contextID, ref index);
			if (returnValue == false)
				return false;

			// --- Get the context again in order to find the right projector set.
			ProjectorSet ps = this.projSets[index] as ProjectorSet;

			// This function gets the point of focus by matching projector names together,
			// along with its valid flag and age.
			Coord3D outData = new Coord3D(0.0, 0.0, 0.0);
			if (ps.GetLastPointOfFocus(projector, ref outData, ref valid, ref ageInSeconds) == false)
				return false;

			x = outData.X;
			y = outData.Y;
			z = outData.Z;

			return true;
		}

		#endregion Projection

		#region Disposition
		// Dispose(bool disposing) executes in two distinct scenarios.
		// If disposing equals true, the method has been called directly
		// or indirectly by a user's code. Managed and unmanaged resources
		// can be disposed.
		// If disposing equals false, nothing is released.
		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (ProjectorSet ps in this.projSets)
				{
					ps.PropertyChanged -= new Obratec.DataBinding.ChangedEventHandler(OnDisplayContextListChanged);
					ps.Dispose();
				}
				this.projSets.Clear();
		
				this.manager.PropertyChanged -= new Obratec.DataBinding.ChangedEventHandler(manager_PropertyChanged);

				foreach (Obratec.CoreLaser.Lasers.ILaserDriver ldr in this.manager.LaserDrivers)
				{
					if (ldr is IDisposable)
						(ldr as IDisposable).Dispose();
				}

				foreach (Obratec.Connections.Multicast.MulticastConnection mcastConn in manager.MulticastConnections)
				{
					mcastConn.Dispose();
				}

				this.manager.Dispose();
			}
		}
		#endregion
		
		// Shuts down the projection interactor and releases the projectors
		public void ShutDown()
		{
			Dispose(true);
		}

		#endregion
		#region private region

		#region Fields

		/// <summary>
		/// Keeps track of laser serial numbers available
		/// </summary>
		private System.Collections.ArrayList availableLasers = new System.Collections.ArrayList();

		private LaserManager manager = null;

		private System.Collections.ArrayList projSets = new System.Collections.ArrayList();

		private bool alreadyConnected = false;

		#endregion

		#endregion
	}
}
