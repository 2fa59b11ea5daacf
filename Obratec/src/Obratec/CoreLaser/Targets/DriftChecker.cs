/*
 * Runs drift checks of its DriftTargetSet items on a background thread that the constructor
 * starts. The thread waits on a dispose event and an interval-change event, using Interval as the
 * timeout, and each timeout runs one DriftCheck pass. A shared mutex keeps a pass from overlapping
 * changes to Paused and Interval, and the list's SyncRoot is locked during each pass. Dispose
 * tells the thread to stop, closes the handles and clears the list.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Threading;
using Obratec.DataBinding;
using Obratec.Logging;

namespace Obratec.CoreLaser.Targets
{
	[Serializable]
	public class DriftChecker : BindingList, IDisposable
	{
		double							allowedTargetDrift;
		protected	Mutex					driftCheckMutex;
		int								driftInterval;
		ManualResetEvent				disposedEvent;
		AutoResetEvent					intervalChangedEvent;
		Thread							driftCheckThread;
		/// <summary>
		/// A CircularEnumerator over this list, so after the last set it wraps back to the first.
		/// </summary>
		IEnumerator						targetSetEnumerator;
		bool							paused;
		
		[NonSerialized]
		Log vtkLog = new Log(MethodInfo.GetCurrentMethod().DeclaringType.ToString());
		

		public DriftChecker() : base()
		{
			paused							= false;
			driftCheckMutex					= new Mutex();
			targetSetEnumerator				= new CircularEnumerator(this);
			// -1 is an infinite wait timeout, so no pass runs until Interval is given another
			// value.
			driftInterval					= -1;
			disposedEvent					= new ManualResetEvent(false);
			intervalChangedEvent			= new AutoResetEvent(false);
			driftCheckThread				= new Thread(new ThreadStart(DriftCheckingThread));
			driftCheckThread.Name			= "Drift Check Thread";
			driftCheckThread.IsBackground	= true;
			driftCheckThread.Start();
			allowedTargetDrift				= 0.0025;
		}

		/// <summary>
		/// just hear to support the old interface.
		/// </summary>
		public bool Paused
		{
			get
			{
				return paused;
			}
			set
			{
				if (paused != value && driftCheckMutex.WaitOne())
				{
					try
					{
						paused	= value;
						RaiseChangedEvent("Paused", EventArgs.Empty);
					}
					finally
					{
						driftCheckMutex.ReleaseMutex();
					}
				}
			}
		}

		public int Interval
		{
			get
			{
				return driftInterval;
			}
			set
			{
				if (value != driftInterval && driftCheckMutex.WaitOne())
				{
					try
					{
						driftInterval	= value;
						// Wakes the thread so the new timeout takes effect at once rather than
						// after the old one runs out.
						intervalChangedEvent.Set();
					}
					finally
					{
						driftCheckMutex.ReleaseMutex();
					}

					RaiseChangedEvent("Interval", EventArgs.Empty);
				}
			}
		}

		protected Mutex DriftCheckMutex
		{
			get
			{
				return driftCheckMutex;
			}
		}

		/// <summary>
		/// Exceptoins(connection related exceptions) are caught insdied 
		/// DriftCheck() to handle hotswapping
		/// </summary>
		public virtual void DriftCheck()
		{
			if (driftCheckMutex.WaitOne())
			{
				try
				{
					if (!Paused)
					{
						try
						{          
							lock (SyncRoot)
							{									
								// The enumerator is kept between calls, so each pass resumes where
								// the last one stopped. If the first set's check returns false the
								// pass ends there.
								if (targetSetEnumerator.MoveNext())
								{
									DriftTargetSet current = (DriftTargetSet) targetSetEnumerator.Current;
									if (current != null)
									{
										bool	keepGoing	= current.DriftCheck();
										object	first		= targetSetEnumerator.Current;

										// Ends after one full round, when Current returns to the
										// first set checked: with sets A, B, C and a pass starting
										// at B, it checks B, C, A and stops.
										while(keepGoing && targetSetEnumerator.MoveNext() && targetSetEnumerator.Current != first)
											((DriftTargetSet) targetSetEnumerator.Current).DriftCheck();
									}
								}
							}
						}
						catch (Exception e)
						{
							vtkLog.Error("Exception Caught: ", e);	
						}
					}
				}
				finally
				{
					// Dispose closes this mutex, and releasing a closed handle would throw, so the
					// release is skipped then.
					if (!driftCheckMutex.SafeWaitHandle.IsClosed)
					{
						driftCheckMutex.ReleaseMutex();
					}
				}
			}	
		}

		public double AllowedTargetDrift
		{
			get
			{
				return allowedTargetDrift;
			}
			set
			{
				// Zero is accepted, and the new value is copied to every set already in the list.
				if (value >= 0)
				{
					allowedTargetDrift				= value;

					foreach (DriftTargetSet driftTargetSet	in this)
						driftTargetSet.AllowedTargetDrift	= value;
					
					RaiseChangedEvent("AllowedTargetDrift", EventArgs.Empty);
				}
				else
				{
					throw new ArgumentException("Distances must be positive", "value");
				}
			}
		}

		protected virtual void DriftCheckingThread()
		{
			WaitHandle[]	wait		= new WaitHandle[]{disposedEvent, intervalChangedEvent};
			int				result		= WaitHandle.WaitTimeout;

			while (result != 0)
			{
				// Result 0 is disposedEvent and ends the loop; result 1 is an interval change and
				// only restarts the wait with the new Interval; only a timeout runs a pass. With
				// Interval 5000, a pass runs 5 s after the previous one returns.
				result					= WaitHandle.WaitAny(wait, Interval, true);

				if (result == WaitHandle.WaitTimeout)
					DriftCheck();
			}
		}

		protected override void AttachChildItem(object item)
		{
			// Only DriftTargetSet items are accepted, which the cast in DriftCheck relies on; each
			// new set takes the checker's current drift limit.
			if (item is DriftTargetSet)
			{
				((DriftTargetSet) item).AllowedTargetDrift		= AllowedTargetDrift;
				base.AttachChildItem(item);
			}
			else
			{
				throw new ArgumentException("item is not a DriftTargetSet", "item");
			}
		}

		public virtual void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~DriftChecker()
		{
			Dispose(false);
		}

		#region ArrayList/IList Members
		/// <summary>
		///The array inside the list is cleared after remving the children. 
		/// </summary>
		public override void Clear()
		{
			if (Count > 0)
			{
				// Items are detached before the inner list is emptied, and an empty list raises no
				// event.
				foreach (object item in InnerList)
					DetachChildItem(item);

				InnerList.Clear();
				RaiseListChangedEvent(new BindingListChangedEventArgs(BindingListChangedType.SortableListChanged));
			}
		}
		#endregion


		protected virtual void Dispose(bool disposing)
		{
			try 
			
			{
				disposedEvent.Set();

				// Waits up to 3 s for the thread to leave its loop and aborts it if it has not.
				if (!driftCheckThread.Join(3000))
					driftCheckThread.Abort();

				disposedEvent.Close();
				intervalChangedEvent.Close();
				driftCheckMutex.Close();

				Clear();

			}
			catch (Exception ex)
			{
				vtkLog.Info("drift check dispose" + ex.Message);
			}
			
		}
	}
}
