/*
 * Holds the 3D lasers and keeps one laser display list per serial number, plus one under the empty
 * key for objects no laser takes. UpdateDisplay gathers the clippers of the lasers whose model is
 * valid and empties every one of these lists. It then asks Distributor to split DisplayList and
 * fills each list from the result. A new Distributor or DisplayList, or a laser's model, clippers,
 * location or orientation changing, starts a redraw. Between BeginUpdate and EndUpdate the count
 * is above zero, so events are only remembered. The last EndUpdate then raises one list change and
 * redraws.
 */
using System;
using System.Collections;

using System.Threading;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Projection.Clipping;
using Obratec.CoreLaser.Targets;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.Logging;

namespace Obratec.CoreLaser.Projection
{
	/// <summary>
	/// Holds the 3D lasers, splits DisplayList among the lasers through Distributor and
	/// redraws when the geometry changes. Objects that no laser takes go to the list stored under
	/// the empty key.
	/// </summary>
	[Serializable]
	public class DisplayContext : BindingList, IDisposable
	{
		#region Private Fields
		/// <summary>
		/// Set when an event was held back during an update, so that EndUpdate knows to raise and
		/// redraw.
		/// </summary>
		bool								cachedEvent;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; events and redraws wait while it is above zero.
		/// </summary>
		int									updateCount;
		/// <summary>
		/// Serial number to that laser's IDisplayList3D; the "" entry holds the clipped-out
		/// objects.
		/// </summary>
		Hashtable							displayLists;
		IDisplayDistributor					distributor;
		IDisplayList3D						originalList;
		DriftChecker						driftChecker;
		/// <summary>
		/// The last result of Distributor.Distribute: a key to IObject3D[], replaced on each
		/// redraw.
		/// </summary>
		IDictionary							distributedLists;
		/// <summary>
		/// Lets only one thread redraw at a time; others skip rather than wait.
		/// </summary>
		Mutex								updateDisplayMutex;

		#endregion

		public DisplayContext() : base()
		{
			updateDisplayMutex				= new Mutex();
			cachedEvent						= false;
			updateCount						= 0;
			distributor						= new NormalDisplayDistributor();
			distributedLists				= new Hashtable();
			originalList					= new DisplayList3D();
			AttachChildProperty("DisplayList");
			driftChecker					= new DriftChecker();
			AttachChildProperty("DriftChecker");
			displayLists					= new Hashtable();
			// Created before any laser is added, so UpdateDisplay and ClippedOutObjects always
			// find the "" list.
			displayLists[""]				= new DisplayList3D();
			AttachChildProperty("ClippedOutObjects");
		}

		public IDictionary DistributedLists
		{
			get
			{
				return distributedLists;
			}
		}
		
		public ILaser3D this[int index]
		{
			get
			{
				return base[index] as ILaser3D;
			}
		}

		public ILaser3D this[string laserSerial]
		{
			get
			{
				// Linear search by serial number.
				foreach(ILaser3D current in this)
				{
					if(current.Laser2D.SerialNumber == laserSerial)
						return current;
				}
				// Throws rather than returning null when no laser has that serial number.
				throw new ArgumentException("No laser " + laserSerial + " in this context", "laserSerial");
			}
		}
		
		public DriftChecker DriftChecker
		{
			get
			{
				return driftChecker;
			}
		}

		public IDisplayDistributor Distributor
		{
			get
			{
				return distributor;
			}
			set
			{
				if (value != null)
				{
					if (distributor != value)
					{
						distributor		= value;
						RaiseChangedEvent("Distributor", EventArgs.Empty);
					}
				}
				else
				{
					throw new ArgumentNullException();
				}
			}
		}

		public IDisplayList3D DisplayList
		{
			get
			{
				return originalList;
			}
			set
			{
				if (value != null)
				{
					if (originalList != value)
					{
						// The old list is detached before the swap and the new one attached after
						// it, so only the current list is watched.
						DetachChildProperty("DisplayList");
						originalList	= value;
						RaiseChangedEvent("DisplayList", EventArgs.Empty);
						AttachChildProperty("DisplayList");
					}
				}
				else
				{
					throw new ArgumentNullException();
				}
			}
		}

		public ICollection ClippedOutObjects
		{
			get
			{
				return displayLists[""] as ICollection;
			}
		}

		public virtual void BeginUpdate()
		{
			lock (SyncRoot)
			{
				Interlocked.Increment(ref updateCount);
			}
		}
		
		public virtual void EndUpdate()
		{
			lock (SyncRoot)
			{
				// Clamped to zero so an extra EndUpdate cannot leave the count negative. Example:
				// two BeginUpdate calls take it 0→2; the first EndUpdate gives 1 and does nothing,
				// the second gives 0 and fires.
				if (Interlocked.Decrement(ref updateCount) <= 0)
				{
					updateCount		= 0;

					if (cachedEvent)
					{
						cachedEvent	= false;
						RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.SortableListChanged));
						UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// Splits DisplayList among the lasers with a valid model and hands each its part.
		/// </summary>
		public virtual void UpdateDisplay()
		{
			// Zero timeout: if another thread is updating, this call returns at once without
			// redrawing.
			if (Count > 0 && updateDisplayMutex.WaitOne(0,true))
			{
				try
				{
					// A redraw asked for during an open update is dropped here; EndUpdate redraws
					// only if an event was cached.
					if (Interlocked.CompareExchange(ref updateCount, 0, 0) == 0)
					{
						
						ArrayList	clippers	= new ArrayList(Count);
						foreach (ILaser3D laser in this)
						{
							// Only lasers with a valid model get a clipper.
							if (laser.Model.Valid)
								clippers.Add(laser.Clippers);
						}

						try
						{
							foreach (string resourceName in displayLists.Keys)
							{
								IDisplayList3D displayList3D	= (IDisplayList3D) displayLists[resourceName];
								// Every list, "" included, is held in update while it is emptied
								// and refilled, so its listeners see one change.
								displayList3D.BeginUpdate();
								displayList3D.Clear();
							}

							// Emptied first, so that with no objects or no valid laser no old
							// split remains.
							distributedLists.Clear();

							if (DisplayList.Count > 0 && clippers.Count > 0)
							{
								distributedLists				= Distributor.Distribute(DisplayList, clippers.ToArray(typeof(IClipper)) as IClipper[]);

								foreach (DictionaryEntry entry in distributedLists)
								{
									// Result keys are ClipperSet laser serials and "", the same
									// keys AttachChildItem and the constructor put in
									// displayLists.
									IDisplayList3D displayList3D	= displayLists[entry.Key] as IDisplayList3D;
									IObject3D[]	coordinates3D		= entry.Value as IObject3D[];

									if (coordinates3D.Length > 0)
										displayList3D.AddRange(coordinates3D);
								}
							}

						}
						finally
						{

						// Runs even if Distribute throws, so no list is left in update.
						foreach (string resourceName in displayLists.Keys)
							{
								IDisplayList3D displayList3D	= (IDisplayList3D) displayLists[resourceName];
								displayList3D.EndUpdate();
								// Raised once per list. "DistributedLists" does not start with
								// "Distributor", so it does not start a new redraw.
								RaiseChangedEvent("DistributedLists", EventArgs.Empty);
							}
						}
					}
				}
				finally
				{
					updateDisplayMutex.ReleaseMutex();
				}
			}
		}

		protected override void OnHandlerException(ChangedEventHandler handler, Exception exception)
		{
			base.OnHandlerException (handler, exception);
		}

		protected override void RaiseChangedEvent(string propertyPath, EventArgs arguments)
		{
			// While an update is open, the arguments are dropped; one SortableListChanged stands
			// in for them at EndUpdate.
			if (Interlocked.CompareExchange(ref updateCount, 0, 0) > 0)
			{
				cachedEvent		= true;
				return;
			}

			// The redraw comes before listeners are told, so they see the new split.
			if (propertyPath.StartsWith("Distributor") || propertyPath.StartsWith("DisplayList"))
				UpdateDisplay();

			base.RaiseChangedEvent (propertyPath, arguments);
		}

		protected override void RaiseListChangedEvent(EventArgs arguments)
		{
			if (Interlocked.CompareExchange(ref updateCount, 0, 0) > 0)
			{
				cachedEvent		= true;
				return;
			}

			base.RaiseListChangedEvent (arguments);
		}

		protected override void AttachChildItem(object item)
		{
			ILaser3D	laser3D		= item as ILaser3D;

			if (laser3D != null)
			{
				// Checked before the base attach, so a second laser with a known serial is refused
				// without being half added.
				if (displayLists.ContainsKey(laser3D.Laser2D.SerialNumber))
					throw new ArgumentException("Laser is already in this context");

				base.AttachChildItem(laser3D);

				DriftChecker.Add(laser3D.DriftTargets);
				// The list this laser draws from; UpdateDisplay fills it under this serial.
				displayLists.Add(laser3D.Laser2D.SerialNumber, laser3D.GetDisplayList());
			}
			else
			{
				throw new ArgumentException("Item is not an ILaser3D", "item");
			}
		}

		protected override void DetachChildItem(object item)
		{
			ILaser3D	laser3D		= item as ILaser3D;

			// Cleanup runs only for a laser that still has a display list. The base detach always
			// runs.
			if (laser3D != null && displayLists.ContainsKey(laser3D.Laser2D.SerialNumber))
			{
				IDisplayList3D	displayList	= displayLists[laser3D.Laser2D.SerialNumber] as IDisplayList3D;
				displayList.Dispose();
				DriftChecker.Remove(laser3D.DriftTargets);
				displayLists.Remove(laser3D.Laser2D.SerialNumber);
			}

			base.DetachChildItem(item);
		}

		protected override void SubItem_Changed(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			switch (propertyPath)
			{
				case "Calibrator.Model":
				case "Clippers":
				case "Location":
				case "Orientation":
				// These paths change a laser's reach, so the whole split is redone.
				UpdateDisplay();
				break;
			}

			try
			{
				// Any exception from the base handling is discarded after the redraw has run.
				base.SubItem_Changed (sender, propertyPath, arguments);
			}
			catch
			{
			}
		}

		public virtual void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public override void Clear()
		{
			if (Count > 0)
			{
				// Each laser is detached first, which disposes its display list and removes its
				// drift targets before the inner list is emptied.
				foreach (object item in InnerList)
				{
					ILaser3D	laser3D		= item as ILaser3D;

					if (laser3D != null)
						DetachChildItem(laser3D);
				}

				InnerList.Clear();
				RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.SortableListChanged));
			}
		}


		protected virtual void Dispose(bool disposing)
		{
			DetachChildProperty("DisplayList");
			DetachChildProperty("DriftChecker");
			DriftChecker.Dispose();
			DetachChildProperty("ClippedOutObjects");
			// Clear detaches every laser; the mutex is closed only after the lists are emptied.
			Clear();
			originalList.Clear();
			updateDisplayMutex.Close();
		}

		~DisplayContext()
		{
			Dispose(false);
		}
	}
}
