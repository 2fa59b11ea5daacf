using System;
using System.Collections;
using Obratec.Surveyor;
using Obratec.Resources;
using Obratec.Connections.Multicast;
using Obratec.DataBinding;
using Obratec.Coordinates;
using System.Collections.Generic;

namespace MiraTro
{
	public class GPSInteractor
	{
		// The FrameManager object itself.
		private FrameManager frameManager;

		// The GPSReady event for when the GPS is back (or ready for the first time).
		public event GPSReadyHandler GPSReadyEvent;

		// The GPSFrameStatus event for GPS frames whose status has changed.
		public event GPSFrameStatusHandler OnFrameStatusChange;

        /// <summary>
        /// The frame change event goes off when our local collection of frames changes.
        /// </summary>
        public event EventHandler FrameChanged;

		// The collection of FrameResource objects that are being managed - indexed by their canonical names.
		private Hashtable frames = new Hashtable();

		// The collection of transforms being managed - derived from the "frames" Hashtable above.
		private ArrayList transforms = new ArrayList();

        // The collection of invalid transforms - recorded when we get status updates about frames being released.
		// This allows us to update their status after we release them.
        private ArrayList invalidTransforms = new ArrayList();

        // Flag to track if a one-shot frame is available.  The one-shot GPS frames are name differently
        // than the other GPS frames.
        private bool oneShotFramesAvailable = false;

        // Flag to indicate whether we are in the process of disposing.
        // Used primarily to gate actions that could not occur while disposing.
        private bool disposing = false;

        // Flag to indicate whether we are in the process of updating our internal frame status.
        // Used to disable event handling while the updates are going.
        private bool updatingStatus = false;

        public GPSInteractor()
        {
            // This is the fixed multicast group and port for the connection to the positioning
            // system; the configuration file may name others.
            string multiCastAddress = System.Configuration.ConfigurationManager.AppSettings["gpsMulticastIP"] ?? "225.0.1.8";
            int multiCastPort = Int32.Parse(System.Configuration.ConfigurationManager.AppSettings["gpsMulticastPort"] ?? "49493");

			// Add the connections for the FrameManager to talk to.
            try
            {
                frameManager = new FrameManager();

                // The property-change handler is attached before the connection is added, so an
                // announcement that arrives as soon as the connection is made is still handled.
                if (frameManager != null)
                {
                    frameManager.PropertyChanged += ChangedEventHandlerShim.Create(frameManager_PropertyChanged);

                    frameManager.MulticastConnections.Add(new MulticastConnection(multiCastAddress, multiCastPort));
                }
            }
            catch (Exception e)
            {
                // A construction failure is only shown to the user. The object is still created,
                // and frameManager may be null.
                System.Windows.Forms.MessageBox.Show(string.Format("Failed initializing FrameMaganer: " + e.Message));
            }
		}

		/// <summary>
		/// Handler that passes along the appropriate event arguments.
		/// </summary>
		/// <param name="ready">Indication of if the GPS system is ready.</param>
		private void FireGPSReadyEvent(bool ready)
		{
			if (GPSReadyEvent != null)
				GPSReadyEvent(ready);
		}

        /// <summary>
        /// Display the diagnostic window.
        /// </summary>
        public void ShowDiagnosticForm()
        {
            GPSFrameForm gpsForm = new GPSFrameForm(this);

            // The window is modal, so this call blocks until the user closes it.
            gpsForm.ShowDialog();
        }

        public Hashtable Frames
        {
            get { return frames; }
        }


        /// <summary>
        /// Some feedback from the frameManager directly, keying on Resources.Available.
        /// This allows the Framemanager to instruct this GPSInteractor to lease (or not)
        /// the remote resources found on the subscribed GCP.
        /// 
        /// The design of this usage pattern is such that the Application driver will not
		/// be the Resource sink, merely the maintainer of a "desire list". The ViewerInteractor
        /// will be the Resource sink (recipient of the FrameManager subscriptions), and will
        /// abide by the Application drivers desires, with respect to the input it has received of the 
        /// remote resources, and its own internal state vs. the AppInteractor's expressed desires.
        /// </summary>
        private void frameManager_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
        {
            // Notifications are ignored while disposing. They are also ignored while
            // GetFrameMetrologyStatus is querying a frame, so those calls do not trigger a frame
            // rebuild partway through.
            if (disposing || updatingStatus) return;

			// This event is fired whenever a resource (modifiable, leasable, releasable) has changed state.
			// In this instance, there might be new frames, or ones that went missing:
            if (propertyPath == "Resources.Available")
            {
                string[] resources;
				bool found;

                lock (this)
                {
                    // The sender is indexed with the property path and an empty argument array.
                    // The result is cast to string[] as the list of currently available frame
                    // names.
                    resources = (string[])sender[propertyPath, new object[0]];

                    // Traverse our list of frames and see if we still have the ones we had before:
                    // This seems a bit awkward, but it works...
                    foreach (string key in new ArrayList(frames.Keys))
                    {
                        found = false;
                        foreach (string val in resources)
                        {
                            if (val == key)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found == false)
                        {
                            // One of the previous frames is gone now.  Put an invalid frame in the 
                            // collection of transforms.
                            vtTransform aTransform = new vtTransform();
                            aTransform.translation = new Coord3D(0, 0, 0);
                            aTransform.rotation = new Coord3D(0, 0, 0);

                            aTransform.name = key;
                            aTransform.parent = "WORLD";
                            aTransform.status = (int)GPS_COHERENCY_TYPE.COHERENCY_DATA_UNCERTAIN;

                            // A dropped frame is queued as an uncertain, zeroed entry. It is
                            // handed out once by GetAvailableTransforms and then cleared, so
                            // consumers see the loss exactly once.
                            invalidTransforms.Add(aTransform);

                            ((FrameResource)frames[key]).PropertyChanged -= ChangedEventHandlerShim.Create(FrameLocationChanged);
                            ((FrameResource)frames[key]).Dispose();
                            frames.Remove(key);
                        }
                    }

                    // Traverse the partial list of Frames supplied (new, perhaps).
                    foreach (string val in resources)
                    {
                        try
                        {
							// It seems that the minute lease/release calls (for the gradual refinement of the system)
							// is for naught, and causes only problems. The frames will be leased once, and
							// only until they (or their Leases) go inactive.

                            var theFrameResource = (frames[val] as FrameResource);

                            // Only frames not already in the table are leased. A frame already
                            // held is never leased a second time while it stays available.
                            if (theFrameResource == null)
                            {
                                // This is a new frame - lease.
                                theFrameResource = frameManager.Lease(val) as FrameResource;
                               
                                if (theFrameResource != null)
                                    frames.Add(val, theFrameResource);

                                // This line runs even when Lease returned null, so it throws. The
                                // surrounding catch swallows that, and the name is tried again on
                                // the next availability change.
                                theFrameResource.PropertyChanged += ChangedEventHandlerShim.Create(FrameLocationChanged);
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }

                // The ready event fires only once, on the first time any frame is present. Later
                // losses do not clear oneShotFramesAvailable.
                if (!oneShotFramesAvailable && (frames.Count > 0))
                {
                    oneShotFramesAvailable = true;

                    // Fire the event that says the GPS is up.
                    FireGPSReadyEvent(true);
                }

                // Update the frame transforms.
                UpdateFrames();

				// And fire the event that tells everyone which frames are ready to go.
				FireFrameStatusChangedEvent();
				RaiseFrameChangedEvent();
            }
        }


        /// <summary>
        /// Call the event that relates the current frame status.
        /// </summary>
        private void FireFrameStatusChangedEvent()
        {
            if (OnFrameStatusChange != null)
                OnFrameStatusChange(transforms.Count);
        }


        private void UpdateFrames()
        {
			// Run through the list of frames that we have and see if we still have the ones from before.
			// Clear out our list and remake it.
            try
            {
				// The frameManager object can be disposed suddenly while this is calling, so wait!
				lock (frameManager)
				{
					lock (transforms)
					{
						// The transform list is rebuilt from scratch, so an entry whose frame has
						// left the frames table drops out. That frame is then reported only
						// through invalidTransforms.
						transforms.Clear();

						FrameResourceContext frameLocation;
						vtTransform anXform;

						foreach (FrameResource aFrame in frames.Values)
						{
							frameLocation = aFrame.GetLocation();
							// A frame that has no location yet is left out of transforms
							// altogether. It is not given an invalid entry.
							if (frameLocation != null && aFrame != null)
							{
								anXform = new vtTransform();

								// Position values are scaled by 12 before they go into the
								// transform. For example, Tx = 2.5 becomes 30. Keep this factor
								// the same as the one in FrameLocationChanged, or the same frame
								// will show different positions depending on which path last
								// updated it.
								anXform.translation = new Coord3D(frameLocation.Tx, frameLocation.Ty, frameLocation.Tz) * 12;
								// Rotation values are converted from radians to degrees. For
								// example, Rx = Math.PI / 2 becomes 90. Any change here must also
								// be made in FrameLocationChanged.
								anXform.rotation = new Coord3D(frameLocation.Rx, frameLocation.Ry, frameLocation.Rz) / Math.PI * 180.0d;

								anXform.name = aFrame.Name;
								anXform.parent = "WORLD";

								// Handle the problem of moving frames here.
								if (frameLocation.Moving)
								{
									anXform.status = (int)GPS_COHERENCY_TYPE.COHERENCY_DATA_UNCERTAIN;
								}
								else
								{
									anXform.status = (int)GPS_COHERENCY_TYPE.COHERENCY_DATA_VALID;
								}

								transforms.Add(anXform);
							}
						}
					}
				}
            }
            catch (Exception e)
            {
            }
        }

        private void FrameLocationChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
        {
            if (disposing || updatingStatus) return;

			// The Location Changed event is caused by the FrameResource owning this Location's notification callback.
			// We can identify which frame has changed by determining which one fired the event here!
            if (propertyPath == "Location")
            {
                try
                {
                    FrameResource aFrame = sender as FrameResource;

                    if (aFrame == null)
                    {
                        return;
                    }

					int       i;
					vtTransform aTransform;
					FrameResourceContext frameLocation;

					// Wait while the frames are changing.
					lock (transforms)
					{
						// Find which frame information this event is referring to. Update only this frame...
						for (i = 0; i < transforms.Count; i++)
						{
							aTransform = transforms[i] as vtTransform;
							if (aTransform.name == aFrame.Name)
							{
								frameLocation = aFrame.GetLocation();
								if (frameLocation != null)
								{
									aTransform.translation = new Coord3D(frameLocation.Tx, frameLocation.Ty, frameLocation.Tz) * 12;
									aTransform.rotation = new Coord3D(frameLocation.Rx, frameLocation.Ry, frameLocation.Rz) / Math.PI * 180.0d;

									aTransform.name = aFrame.Name;
									aTransform.parent = "WORLD";

									// Handle the problem of moving frames here.
									if (frameLocation.Moving)
									{
										aTransform.status = (int)GPS_COHERENCY_TYPE.COHERENCY_DATA_UNCERTAIN;
									}
									else
									{
										aTransform.status = (int)GPS_COHERENCY_TYPE.COHERENCY_DATA_VALID;
									}

									transforms[i] = aTransform;
								}
							}
						}
					}

					// This fires after each Location change, whether or not a matching transform
					// was found. It passes the number of valid transforms only, without the
					// invalid ones.
					FireFrameStatusChangedEvent();
                }
                catch (Exception e)
                {
                }
            }
        }

        private void TempTest_AddSomeFakeTransforms()
        {
            transforms.Clear();

            vtTransform fakeFrame1 = new vtTransform();
            fakeFrame1.translation = new Coord3D(1, 2, 3);
            fakeFrame1.rotation = new Coord3D(1*180/Math.PI, 2*180/Math.PI, 3*180/Math.PI);
            fakeFrame1.name = "firstName";
            fakeFrame1.parent = "WORLD";
            fakeFrame1.status = 2;

            transforms.Add(fakeFrame1);

            vtTransform fakeFrame2 = new vtTransform();
            fakeFrame2.translation = new Coord3D(1, 2, 3);
            fakeFrame2.rotation = new Coord3D(1*180/Math.PI, 2*180/Math.PI, 3*180/Math.PI);
            fakeFrame2.name = "secondName";
            fakeFrame2.parent = "WORLD";
            fakeFrame2.status = 1;

            transforms.Add(fakeFrame2);
        }

        public int GetNumberofAvailableTransforms()
        {
            // Refresh the transforms before counting them.
            UpdateFrames();

            // The count includes pending invalid entries, which are cleared by the next
            // GetAvailableTransforms call. Two calls in a row can therefore return different
            // counts.
            return (transforms.Count + invalidTransforms.Count);
        }

        public vtTransform[] GetAvailableTransforms()
        {
            // The array is sized for the valid transforms first and the pending invalid ones after
            // them. The index i carries on from the first loop into the second.
            lock (this)
            lock (transforms)
            {
            vtTransform[] allTransforms = new vtTransform[transforms.Count + invalidTransforms.Count];

            int i = 0;

            for (i = 0; i < transforms.Count; i++)
            {
                allTransforms[i] = transforms[i] as vtTransform;
            }

            for (int j = 0; j < invalidTransforms.Count; j++)
            {
                allTransforms[i] = invalidTransforms[j] as vtTransform;
                i++;
            }

            // Clear the ivalidTransforms so they will only be in the Transforms list once.
            invalidTransforms.Clear();

            return allTransforms;
            }
        }

        public bool GetFrameMetrologyStatus(string name, ref MetrologyStatusData status)
        {
            // While this flag is set, both property-change handlers return early. Every exit path
            // below must reset it, or all later frame notifications will be ignored.
            updatingStatus = true;

            // A name that is not in the table returns false, and status is left unchanged.
            FrameResource aFrame = frames[name] as FrameResource;

            if (aFrame == null)
            {
				updatingStatus = false;
                return false;
            }

            lock (frameManager)
            {
                try
                {
                    // The status data is fetched under the frameManager lock so it cannot overlap
                    // UpdateFrames or Dispose.
                    status = aFrame.GetMetrologyStatusData();

                    if (status == null)
                    {
                        updatingStatus = false;
                        return false;
                    }

                    // Status data that is not null but fails the structural check still returns
                    // false. The ref parameter then already holds that rejected data.
                    if (!IsMetrologyStatusDataValid(status))
                    {
						updatingStatus = false;
                        return false;
                    }
                }
                catch (Exception e)
                {
					updatingStatus = false;
                    return false;
                }
            }

            updatingStatus = false;
            return true;
        }

        /// <summary>
        /// This returns true only when every collection is present and holds no null entries. Any
        /// exception raised during the walk counts as invalid.
        /// </summary>
        private bool IsMetrologyStatusDataValid(MetrologyStatusData status)
        {
            try
            {
                if (status.Frames == null || status.Detectors == null || status.Transmitters == null)
                    return false;

                if (status.Frames.Count > 0)
                {
                    for (int i = 0; i < status.Frames.Count; i++)
                    {
                        if (status.Frames[i] == null)
                            return false;
                        
                        if (status.Frames[i].DetectorRays.Count > 0)
                        {
                            if (status.Frames[i].DetectorRays == null)
                                return false;

                            for (int j = 0; j < status.Frames[i].DetectorRays.Count; j++)
                            {
                                if (status.Frames[i].DetectorRays[j] == null)
                                    return false;
                            }
                        }                       
                    }
                }

                if (status.Detectors.Count > 0)
                {
                    for (int i = 0; i < status.Detectors.Count; i++)
                    {
                        if (status.Detectors[i] == null)
                            return false;

                        if (status.Detectors[i].TransmitterPairs.Count > 0)
                        {
                            if (status.Detectors[i].TransmitterPairs == null)
                                return false;

                            for (int j = 0; j < status.Detectors[i].TransmitterPairs.Count; j++)
                            {
                                if (status.Detectors[i].TransmitterPairs[j] == null)
                                    return false;
                            }
                        }
                    }
                }

                if (status.Transmitters.Count > 0)
                {
                    for (int i = 0; i < status.Transmitters.Count; i++)
                    {
                        if (status.Transmitters[i] == null)
                            return false;

                        // The null check comes after Length is read, so a null GroupIDs throws
                        // first. The outer catch then turns that into false.
                        if (status.Transmitters[i].GroupIDs.Length > 0 && status.Transmitters[i].GroupIDs == null)
                            return false;

                        if (status.Transmitters[i].Monuments.Count > 0)
                        {
                            if (status.Transmitters[i].Monuments == null)
                                return false;

                            for (int j = 0; j < status.Transmitters[i].Monuments.Count; j++)
                            {
                                if (status.Transmitters[i].Monuments[j] == null)
                                    return false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

		protected void RaiseFrameChangedEvent()
		{
			if (FrameChanged != null)
				FrameChanged(this, EventArgs.Empty);
		}

        /// <summary>
        /// The flag is set first so that handlers firing during teardown return right away. Each
        /// frame resource is unsubscribed and disposed before the manager itself.
        /// </summary>
        public void Dispose()
		{
			disposing = true;
			if(frameManager != null)
			{
				try
				{
					lock(this)
					{
						foreach(FrameResource resource in frames.Values)
						{
							resource.PropertyChanged -= ChangedEventHandlerShim.Create(FrameLocationChanged);
							resource.Dispose();
						}

						frames.Clear();
					}

					frameManager.Dispose();

					// The connections are read from the manager after it has been disposed. Any
					// exception here is swallowed, and frameManager is then not set to null.
					foreach(IDisposable connection in frameManager.MulticastConnections)
						connection.Dispose();

					frameManager.PropertyChanged -= ChangedEventHandlerShim.Create(frameManager_PropertyChanged);
					frameManager = null;
				}
				catch(Exception e)
				{
				}
			}
		}
	}

}
