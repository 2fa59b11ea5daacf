/*
 * Presents a remotely hosted BundleManager as a local BundleManager that is also a COM object. The
 * constructor attaches a lifetime sponsor to the remote object's lease, and every property and
 * operation is passed straight through to the remote instance. Each event is exposed twice: once
 * as the overridden .NET event and once as a COM-facing twin. Both subscription paths of an event
 * share one reference counter, so the first subscriber attaches a single shim handler to the
 * remote event and the last one to leave detaches it. When the remote side fires, the matching
 * private handler raises the .NET subscribers through EventShim and then calls the COM subscribers
 * directly. The explicit IBundleManager members route back into the public overrides or straight
 * to the remote instance.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Lifetime;

using Ralronix.Common.Communication;
using Ralronix.Surveyor.ObjectModel;
namespace Ralronix.Surveyor
{
	// NOTE
	// ----
	// This class wraps a remote instance of BundleManager into a local instance
	// of type BundleManager, which allows events raised from the server to be
	// intercepted in the client process.
	//
	// An event registration only results in an outgoing remote connection while
	// at least one local client is interested in that event.  This effectively
	// shields the BundleManager server instance in cases where no interest in a
	// particular event exists across the process boundary.
	[ProgId("Ralronix.Surveyor.BundleManagerProxy"), 
	ComVisible(true), 
	ClassInterface(ClassInterfaceType.None), 
	ComSourceInterfaces(typeof(IBundleManagerEvents)),
	Guid("D17A1F22-2E5A-4d87-A348-FCD1FCA71EA4")]
	public class BundleManagerProxy : BundleManager, IBundleManager
	{
		// A reference to the CaoSponsor we inject for managing the lifetime of our remote object reference
		private CaoSponsor _sponsor;

		// The reference to our remote BundleManager instance
		private BundleManager _remoteManager;
		
		// The IP address of our measurement device.
		private IPAddress _serverAddress;

		/// <summary>
		/// A null remoteManager throws when its lease is requested, before any field is assigned.
		/// The sponsor is registered before the remote reference is stored, so the lease can be
		/// renewed from the moment this proxy holds it.
		/// </summary>
		public BundleManagerProxy(BundleManager remoteManager, IPAddress address)
		{
			// The timespan is handed to CaoSponsor as is and is interpreted there.
			_sponsor = new CaoSponsor(TimeSpan.FromSeconds(10));
			// The lease belongs to the remote object, and registering a sponsor on it lets the
			// remoting lease manager ask this process for a renewal when the lease runs out.
			ILease lease = (ILease)remoteManager.InitializeLifetimeService();
			lease.Register(_sponsor);
			_serverAddress = address;
			_remoteManager = remoteManager;
		}

		// Member fields for BundleCalibrated event management
		private int bundleCalibratedClients;
		/// <summary>
		/// Holds only the .NET subscribers, which are raised through EventShim. COM subscribers
		/// live in the next field and are invoked directly, so the two sets never mix.
		/// </summary>
		private event EventHandler CSharpBundleCalibratedEvent;
		private event EventHandler ComBundleCalibratedEvent;
		/// <summary>
		/// The shim that is currently attached to the remote event, kept so the instance that was
		/// attached is the one passed to -= when the count reaches zero.
		/// </summary>
		private EventHandler _bundleCalibratedHandler;
		///<summary>Occurs when bundle measurement has completed successfully.</summary>
		public override event EventHandler BundleCalibrated
		{
			// The counter is raised before the delegate is stored, so the remote subscription
			// exists by the time the local handler is registered.
			add 
			{
				BundleCalibratedClientAdded();
				CSharpBundleCalibratedEvent += value;
			}
			// Removal runs in the reverse order: the local delegate goes first, and only then may
			// the remote subscription be dropped.
			remove 
			{
				CSharpBundleCalibratedEvent -= value;
				BundleCalibratedClientRemoved();
			}
		}
		/// <summary>
		/// COM-facing twin of BundleCalibrated, hidden from editor member lists. It shares the same
		/// counter, so one COM client plus one .NET client count as 2.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler BundleCalibratedEvent 
		{
			add
			{
				BundleCalibratedClientAdded();
				ComBundleCalibratedEvent += value;
			}
			remove 
			{
				// This path decrements before removing the local delegate, the opposite order from
				// the .NET remove accessor.
				BundleCalibratedClientRemoved();
				ComBundleCalibratedEvent -= value;
			}
		}
		 
		/// <summary>
		/// Worked example: two .NET subscribers and one COM subscriber take the counter 0→1→2→3,
		/// and only the step from 0 makes a remote call.
		/// </summary>
		private void BundleCalibratedClientAdded()
		{
			// The remove helper never leaves the counter below zero, so this branch runs exactly
			// when nobody is subscribed.
			if( bundleCalibratedClients <= 0 ) 
			{
				// A fresh shim is built for each 0→1 transition and replaces the one detached at
				// the last 1→0 transition.
				_bundleCalibratedHandler = EventShim.Create(
					new EventHandler(remoteManager_BundleCalibrated), true);
				// Only one remote subscription exists at a time, however many local clients there
				// are.
				_remoteManager.BundleCalibrated += _bundleCalibratedHandler;
				bundleCalibratedClients = 1;
			}
			else
			{
				bundleCalibratedClients += 1;
			}
		}
		
		/// <summary>
		/// Worked example: a count of 1 drops to 0 and the remote event is detached. A remove with
		/// no matching add takes 0 to -1, also detaches, and then the count is reset to 0.
		/// </summary>
		private void BundleCalibratedClientRemoved()
		{
			bundleCalibratedClients -= 1;
			if( bundleCalibratedClients <= 0 ) 
			{
				_remoteManager.BundleCalibrated -= _bundleCalibratedHandler;
				bundleCalibratedClients = 0;
			}
		}

		/// <summary>
		/// Runs when the remote BundleCalibrated fires, and fans the call out to both local
		/// subscriber sets.
		/// </summary>
		private void remoteManager_BundleCalibrated(object sender, EventArgs e)
		{
			// Passed by ref so EventShim works on the event's backing field itself. The .NET
			// subscribers are raised before the COM ones.
			EventShim.RaiseEvent(ref CSharpBundleCalibratedEvent, sender, e, true);
			// Copying into a local means an unsubscribe that happens between the null check and
			// the call cannot null the delegate being invoked.
			EventHandler ev = ComBundleCalibratedEvent;
			if( ev != null )
				ev(sender, e);
		}

		// Member fields for BundleCalibrating event management
		private int bundleCalibratingClients;
		/// <summary>
		/// Same two-set layout as BundleCalibrated, here for BundleCalibrating.
		/// </summary>
		private event EventHandler CSharpBundleCalibratingEvent;
		private event EventHandler ComBundleCalibratingEvent;
		private EventHandler _bundleCalibratingHandler;
		///<summary>Occurs when bundle calibration has begun successfully.</summary>
		public override event EventHandler BundleCalibrating
		{
			add 
			{
				// Counting happens first, so the first subscriber triggers the remote attach.
				BundleCalibratingClientAdded();
				CSharpBundleCalibratingEvent += value;
			}
			remove 
			{
				CSharpBundleCalibratingEvent -= value;
				BundleCalibratingClientRemoved();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler BundleCalibratingEvent 
		{
			add
			{
				BundleCalibratingClientAdded();
				ComBundleCalibratingEvent += value;
			}
			remove 
			{
				// Decrements before the COM delegate is removed, unlike the .NET remove accessor.
				BundleCalibratingClientRemoved();
				ComBundleCalibratingEvent -= value;
			}
		}
		 
		/// <summary>
		/// Attaches to the remote BundleCalibrating only on the 0→1 transition, and otherwise just
		/// counts.
		/// </summary>
		private void BundleCalibratingClientAdded()
		{
			if( bundleCalibratingClients <= 0 ) 
			{
				_bundleCalibratingHandler = EventShim.Create(
					new EventHandler(remoteManager_BundleCalibrating), true);
				_remoteManager.BundleCalibrating += _bundleCalibratingHandler;
				bundleCalibratingClients = 1;
			}
			else
			{
				bundleCalibratingClients += 1;
			}
		}
		
		/// <summary>
		/// Detaches from the remote event once the count falls to zero or below, then clamps it to
		/// 0.
		/// </summary>
		private void BundleCalibratingClientRemoved()
		{
			bundleCalibratingClients -= 1;
			if( bundleCalibratingClients <= 0 ) 
			{
				_remoteManager.BundleCalibrating -= _bundleCalibratingHandler;
				bundleCalibratingClients = 0;
			}
		}

		private void remoteManager_BundleCalibrating(object sender, EventArgs e)
		{
			// .NET subscribers first, then the COM subscribers from a local copy.
			EventShim.RaiseEvent(ref CSharpBundleCalibratingEvent, sender, e, true);
			EventHandler ev = ComBundleCalibratingEvent;
			if( ev != null )
				ev(sender, e);
		}

		// Member fields for BundleReferenceCollecting event management
		private int bundleReferenceCollectingClients;
		/// <summary>
		/// Subscriber sets for BundleReferenceCollecting, counted together in
		/// bundleReferenceCollectingClients.
		/// </summary>
		private event EventHandler CSharpBundleReferenceCollectingEvent;
		private event EventHandler ComBundleReferenceCollectingEvent;
		private EventHandler _bundleReferenceCollectingHandler;
		///<summary>Occurs when bundle data collection has begun successfully.</summary>
		public override event EventHandler BundleReferenceCollecting
		{
			add 
			{
				BundleReferenceCollectingClientAdded();
				CSharpBundleReferenceCollectingEvent += value;
			}
			remove 
			{
				CSharpBundleReferenceCollectingEvent -= value;
				BundleReferenceCollectingClientRemoved();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler BundleReferenceCollectingEvent 
		{
			add
			{
				BundleReferenceCollectingClientAdded();
				ComBundleReferenceCollectingEvent += value;
			}
			remove 
			{
				BundleReferenceCollectingClientRemoved();
				ComBundleReferenceCollectingEvent -= value;
			}
		}
		 
		/// <summary>
		/// Only the first subscriber across both paths causes a remote subscription.
		/// </summary>
		private void BundleReferenceCollectingClientAdded()
		{
			if( bundleReferenceCollectingClients <= 0 ) 
			{
				_bundleReferenceCollectingHandler = EventShim.Create(
					new EventHandler(remoteManager_BundleReferenceCollecting), true);
				_remoteManager.BundleReferenceCollecting += _bundleReferenceCollectingHandler;
				bundleReferenceCollectingClients = 1;
			}
			else
			{
				bundleReferenceCollectingClients += 1;
			}
		}
		
		/// <summary>
		/// Detaches the stored shim on the last removal and clamps the counter to 0.
		/// </summary>
		private void BundleReferenceCollectingClientRemoved()
		{
			bundleReferenceCollectingClients -= 1;
			if( bundleReferenceCollectingClients <= 0 ) 
			{
				_remoteManager.BundleReferenceCollecting -= _bundleReferenceCollectingHandler;
				bundleReferenceCollectingClients = 0;
			}
		}

		private void remoteManager_BundleReferenceCollecting(object sender, EventArgs e)
		{
			// Forwards the remote notification to .NET subscribers, then to COM subscribers.
			EventShim.RaiseEvent(ref CSharpBundleReferenceCollectingEvent, sender, e, true);
			EventHandler ev = ComBundleReferenceCollectingEvent;
			if( ev != null )
				ev(sender, e);
		}

		// Member fields for BundleReferenceCollected event management
		private int bundleReferenceCollectedClients;
		/// <summary>
		/// Subscriber sets for BundleReferenceCollected, counted together in
		/// bundleReferenceCollectedClients.
		/// </summary>
		private event EventHandler CSharpBundleReferenceCollectedEvent;
		private event EventHandler ComBundleReferenceCollectedEvent;
		private EventHandler _bundleReferenceCollectedHandler;

		public override event EventHandler BundleReferenceCollected
		{
			add 
			{
				BundleReferenceCollectedClientAdded();
				CSharpBundleReferenceCollectedEvent += value;
			}
			remove 
			{
				CSharpBundleReferenceCollectedEvent -= value;
				BundleReferenceCollectedClientRemoved();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler BundleReferenceCollectedEvent 
		{
			add
			{
				BundleReferenceCollectedClientAdded();
				ComBundleReferenceCollectedEvent += value;
			}
			remove 
			{
				BundleReferenceCollectedClientRemoved();
				ComBundleReferenceCollectedEvent -= value;
			}
		}
		 
		/// <summary>
		/// Attaches the remote BundleReferenceCollected on 0→1 only.
		/// </summary>
		private void BundleReferenceCollectedClientAdded()
		{
			if( bundleReferenceCollectedClients <= 0 ) 
			{
				_bundleReferenceCollectedHandler = EventShim.Create(
					new EventHandler(remoteManager_BundleReferenceCollected), true);
				_remoteManager.BundleReferenceCollected += _bundleReferenceCollectedHandler;
				bundleReferenceCollectedClients = 1;
			}
			else
			{
				bundleReferenceCollectedClients += 1;
			}
		}
		
		/// <summary>
		/// Counter 1→0 detaches the remote handler, and a negative result is reset to 0.
		/// </summary>
		private void BundleReferenceCollectedClientRemoved()
		{
			bundleReferenceCollectedClients -= 1;
			if( bundleReferenceCollectedClients <= 0 ) 
			{
				_remoteManager.BundleReferenceCollected -= _bundleReferenceCollectedHandler;
				bundleReferenceCollectedClients = 0;
			}
		}

		private void remoteManager_BundleReferenceCollected(object sender, EventArgs e)
		{
			// .NET subscribers are raised before COM subscribers.
			EventShim.RaiseEvent(ref CSharpBundleReferenceCollectedEvent, sender, e, true);
			EventHandler ev = ComBundleReferenceCollectedEvent;
			if( ev != null )
				ev(sender, e);
		}

		// Member fields for BundleCleared event management
		private int bundleClearedClients;
		/// <summary>
		/// Subscriber sets for BundleCleared, sharing bundleClearedClients.
		/// </summary>
		private event EventHandler CSharpBundleClearedEvent;
		private event EventHandler ComBundleClearedEvent;
		private EventHandler _bundleClearedHandler;
		///<summary>Occurs when measurement has been cleared successfully.</summary>
		public override event EventHandler BundleCleared
		{
			add 
			{
				BundleClearedClientAdded();
				CSharpBundleClearedEvent += value;
			}
			remove 
			{
				CSharpBundleClearedEvent -= value;
				BundleClearedClientRemoved();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler BundleClearedEvent 
		{
			add
			{
				BundleClearedClientAdded();
				ComBundleClearedEvent += value;
			}
			remove 
			{
				BundleClearedClientRemoved();
				ComBundleClearedEvent -= value;
			}
		}
		 
		/// <summary>
		/// Attaches the remote BundleCleared only when no subscriber was counted.
		/// </summary>
		private void BundleClearedClientAdded()
		{
			if( bundleClearedClients <= 0 ) 
			{
				_bundleClearedHandler = EventShim.Create(
					new EventHandler(remoteManager_BundleCleared), true);
				_remoteManager.BundleCleared += _bundleClearedHandler;
				bundleClearedClients = 1;
			}
			else
			{
				bundleClearedClients += 1;
			}
		}
		
		/// <summary>
		/// Detaches the remote BundleCleared when the last subscriber leaves.
		/// </summary>
		private void BundleClearedClientRemoved()
		{
			bundleClearedClients -= 1;
			if( bundleClearedClients <= 0 ) 
			{
				_remoteManager.BundleCleared -= _bundleClearedHandler;
				bundleClearedClients = 0;
			}
		}

		private void remoteManager_BundleCleared(object sender, EventArgs e)
		{
			// Relays the remote BundleCleared to both local sets in turn.
			EventShim.RaiseEvent(ref CSharpBundleClearedEvent, sender, e, true);
			EventHandler ev = ComBundleClearedEvent;
			if( ev != null )
				ev(sender, e);
		}

		// Member fields for BundleEnableChanged event management
		private int bundleEnableChangedClients;
		/// <summary>
		/// Subscriber sets for BundleEnableChanged, sharing bundleEnableChangedClients.
		/// </summary>
		private event EventHandler CSharpBundleEnableChangedEvent;
		private event EventHandler ComBundleEnableChangedEvent;
		private EventHandler _bundleEnableChangedHandler;

		public override event EventHandler BundleEnableChanged
		{
			add 
			{
				BundleEnableChangedClientAdded();
				CSharpBundleEnableChangedEvent += value;
			}
			remove 
			{
				CSharpBundleEnableChangedEvent -= value;
				BundleEnableChangedClientRemoved();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler BundleEnableChangedEvent 
		{
			add
			{
				BundleEnableChangedClientAdded();
				ComBundleEnableChangedEvent += value;
			}
			remove 
			{
				BundleEnableChangedClientRemoved();
				ComBundleEnableChangedEvent -= value;
			}
		}
		 
		/// <summary>
		/// Attaches the remote BundleEnableChanged on 0→1 only.
		/// </summary>
		private void BundleEnableChangedClientAdded()
		{
			if( bundleEnableChangedClients <= 0 ) 
			{
				_bundleEnableChangedHandler = EventShim.Create(
					new EventHandler(remoteManager_BundleEnableChanged), true);
				_remoteManager.BundleEnableChanged += _bundleEnableChangedHandler;
				bundleEnableChangedClients = 1;
			}
			else
			{
				bundleEnableChangedClients += 1;
			}
		}
		
		/// <summary>
		/// Detaches the remote BundleEnableChanged when the count reaches zero.
		/// </summary>
		private void BundleEnableChangedClientRemoved()
		{
			bundleEnableChangedClients -= 1;
			if( bundleEnableChangedClients <= 0 ) 
			{
				_remoteManager.BundleEnableChanged -= _bundleEnableChangedHandler;
				bundleEnableChangedClients = 0;
			}
		}

		private void remoteManager_BundleEnableChanged(object sender, EventArgs e)
		{
			// Relays the remote BundleEnableChanged, .NET subscribers first.
			EventShim.RaiseEvent(ref CSharpBundleEnableChangedEvent, sender, e, true);
			EventHandler ev = ComBundleEnableChangedEvent;
			if( ev != null )
				ev(sender, e);
		}

		/// <summary>
		/// Holds no local copy: each get and set is a separate call on the remote instance.
		/// </summary>
		public override bool BundleEnabled
		{
			get 
			{
				return _remoteManager.BundleEnabled;
			}
			set 
			{
				_remoteManager.BundleEnabled = value;
			}
		}


		// Member fields for BundleReferenceRemoved event management
		private int bundleReferenceRemovedClients;
		/// <summary>
		/// COM-facing delegate that carries only the event arguments, with no sender parameter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public delegate void BundleReferenceRemovedEventHandler(BundleReferenceRemovedEventArgs e);
		/// <summary>
		/// The .NET and COM sets use different delegate types here, so they cannot share one field.
		/// </summary>
		private event EventHandler<BundleReferenceRemovedEventArgs> CSharpBundleReferenceRemovedEvent;
		private event BundleReferenceRemovedEventHandler ComBundleReferenceRemovedEvent;
		private EventHandler<BundleReferenceRemovedEventArgs> _bundleReferenceRemovedHandler;
		///<summary>Occurs when a bundle reference was successfully removed.</summary>
		public override event EventHandler<BundleReferenceRemovedEventArgs> BundleReferenceRemoved
		{
			add 
			{
				BundleReferenceRemovedClientAdded();
				CSharpBundleReferenceRemovedEvent += value;
			}
			remove 
			{
				CSharpBundleReferenceRemovedEvent -= value;
				BundleReferenceRemovedClientRemoved();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event BundleReferenceRemovedEventHandler BundleReferenceRemovedEvent 
		{
			add
			{
				BundleReferenceRemovedClientAdded();
				ComBundleReferenceRemovedEvent += value;
			}
			remove 
			{
				BundleReferenceRemovedClientRemoved();
				ComBundleReferenceRemovedEvent -= value;
			}
		}
		 
		private void BundleReferenceRemovedClientAdded()
		{
			if( bundleReferenceRemovedClients <= 0 ) 
			{
				// Uses the generic EventShim because the remote event carries
				// BundleReferenceRemovedEventArgs.
				_bundleReferenceRemovedHandler = EventShim<BundleReferenceRemovedEventArgs>.Create(
					new EventHandler<BundleReferenceRemovedEventArgs>(remoteManager_BundleReferenceRemoved), true);
				_remoteManager.BundleReferenceRemoved += _bundleReferenceRemovedHandler;
				bundleReferenceRemovedClients = 1;
			}
			else
			{
				bundleReferenceRemovedClients += 1;
			}
		}
		
		/// <summary>
		/// Same clamp-at-zero rule as the other events.
		/// </summary>
		private void BundleReferenceRemovedClientRemoved()
		{
			bundleReferenceRemovedClients -= 1;
			if( bundleReferenceRemovedClients <= 0 ) 
			{
				_remoteManager.BundleReferenceRemoved -= _bundleReferenceRemovedHandler;
				bundleReferenceRemovedClients = 0;
			}
		}

		private void remoteManager_BundleReferenceRemoved(object sender, BundleReferenceRemovedEventArgs e)
		{
			// .NET subscribers receive both the sender and the arguments.
			EventShim<BundleReferenceRemovedEventArgs>.RaiseEvent(ref CSharpBundleReferenceRemovedEvent, sender, e, true);
			BundleReferenceRemovedEventHandler ev = ComBundleReferenceRemovedEvent;
			// The sender is dropped, because the COM delegate signature takes only the arguments.
			if( ev != null )
				ev(e);
		}

		// Method Bodies which route through remoteManager instance held as a member field

		public override bool CollectingBundleReference
		{
			// Read from the remote instance on every access, with no caching.
			get
			{
				return _remoteManager.CollectingBundleReference;
			}
		}

		/// <summary>
		/// Each operation below passes its arguments unchanged to the remote instance and returns
		/// its result as is.
		/// </summary>
		public override void ClearBundleReferenceCollection()
		{
			_remoteManager.ClearBundleReferenceCollection();
		}

		public override void StartBundleReferenceCollection()
		{
			_remoteManager.StartBundleReferenceCollection();
		}

		public override void StopBundleReferenceCollection()
		{
			_remoteManager.StopBundleReferenceCollection();
		}

		public override bool CalibratingBundle
		{
			get 
			{
				return _remoteManager.CalibratingBundle;
			}
		}

		public override void BeginBundleCalibration()
		{
			_remoteManager.BeginBundleCalibration();
		}

		/// <summary>
		/// No checks are made here; frameName and index reach the remote side as given.
		/// </summary>
		public override void RemoveBundleReference(string frameName, int index)
		{
			_remoteManager.RemoveBundleReference(frameName, index);
		}

		public override void Load(string profileName)
		{
			_remoteManager.Load(profileName);
		}

		public override void Save(string profileName)
		{
			_remoteManager.Save(profileName);
		}

		public override void ClearTransmitterPinning()
		{
			_remoteManager.ClearTransmitterPinning();
		}

		/// <summary>
		/// Returns exactly what the remote call returns; nothing is filtered or wrapped here.
		/// </summary>
		public override Collection<BundleReference> GetBundleReferences()
		{
			return _remoteManager.GetBundleReferences();
		}

		public override Collection<string> GetBundleProfiles()
		{
			return _remoteManager.GetBundleProfiles();
		}

		/// <summary>
		/// The coordinate is passed through, and the remote result is returned unchanged.
		/// </summary>
		public override BundlePinResult SetPinCoordinate(BundlePinCoordinate coordinate)
		{
			return _remoteManager.SetPinCoordinate(coordinate);
		}

		public override double PinError
		{
			get { return _remoteManager.PinError; }
		}

		public override double PinScaleFactor
		{
			get { return _remoteManager.PinScaleFactor; }
		}

		// Member fields for BundleIterationChanged event management
		private int bundleIterationChangedClients;
		/// <summary>
		/// COM-facing delegate for iteration updates, carrying only the arguments.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public delegate void BundleIterationChangedEventHandler(BundleIterationChangedEventArgs result);
		private event EventHandler<BundleIterationChangedEventArgs> CSharpBundleIterationChangedEvent;
		private event BundleIterationChangedEventHandler ComBundleIterationChangedEvent;
		private EventHandler<BundleIterationChangedEventArgs> _bundleIterationChangedHandler;
		///<summary>Occurs when a bundle iteration is complete.</summary>
		public override event EventHandler<BundleIterationChangedEventArgs> BundleIterationChanged
		{
			add 
			{
				BundleIterationChangedClientAdded();
				CSharpBundleIterationChangedEvent += value;
			}
			remove 
			{
				CSharpBundleIterationChangedEvent -= value;
				BundleIterationChangedClientRemoved();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event BundleIterationChangedEventHandler BundleIterationChangedEvent 
		{
			add
			{
				BundleIterationChangedClientAdded();
				ComBundleIterationChangedEvent += value;
			}
			remove 
			{
				BundleIterationChangedClientRemoved();
				ComBundleIterationChangedEvent -= value;
			}
		}
		 
		/// <summary>
		/// Attaches the remote BundleIterationChanged only on the 0→1 transition.
		/// </summary>
		private void BundleIterationChangedClientAdded()
		{
			if( bundleIterationChangedClients <= 0 ) 
			{
				_bundleIterationChangedHandler = EventShim<BundleIterationChangedEventArgs>.Create(
					new EventHandler<BundleIterationChangedEventArgs>(remoteManager_BundleIterationChanged), true);
				_remoteManager.BundleIterationChanged += _bundleIterationChangedHandler;
				bundleIterationChangedClients = 1;
			}
			else
			{
				bundleIterationChangedClients += 1;
			}
		}
		
		/// <summary>
		/// Detaches the remote BundleIterationChanged when the last subscriber leaves, and clamps
		/// the counter to 0.
		/// </summary>
		private void BundleIterationChangedClientRemoved()
		{
			bundleIterationChangedClients -= 1;
			if( bundleIterationChangedClients <= 0 ) 
			{
				_remoteManager.BundleIterationChanged -= _bundleIterationChangedHandler;
				bundleIterationChangedClients = 0;
			}
		}

		private void remoteManager_BundleIterationChanged(object sender, BundleIterationChangedEventArgs e)
		{
			// .NET subscribers get the sender and the arguments; COM subscribers get only the
			// arguments, in the next lines.
			EventShim<BundleIterationChangedEventArgs>.RaiseEvent(ref CSharpBundleIterationChangedEvent, sender, e, true);
			BundleIterationChangedEventHandler ev = ComBundleIterationChangedEvent;
			if( ev != null )
				ev(e);
		}

		/// <summary>
		/// The boolean comes straight from the remote call.
		/// </summary>
		public override bool StartBundleRefineIterations()
		{
			return _remoteManager.StartBundleRefineIterations();
		}

		public override void CancelBundleIterationMonitoring()
		{
			_remoteManager.CancelBundleIterationMonitoring();
		}

		public override BundleGridSnapshot GetBundleGrid()
		{
			return _remoteManager.GetBundleGrid();
		}

		/// <summary>
		/// The setter replaces the remote collection with the one given, and the getter reads it
		/// back from the remote instance on each access.
		/// </summary>
		public override Collection<string> BundleExcludedTransmitters
		{
			get { return _remoteManager.BundleExcludedTransmitters; }
			set { _remoteManager.BundleExcludedTransmitters = value; }
		}

		#region IBundleManager Explicit Implementation
		#region properties
		/// <summary>
		/// Each explicit interface member maps onto the public overrides or onto the remote
		/// instance, so both views share the same remote state.
		/// </summary>
		bool IBundleManager.BundleEnabled
		{
			get
			{
				return BundleEnabled;
			}
			set
			{
				BundleEnabled = value;
			}
		}

		bool IBundleManager.CollectingBundleReference
		{
			get
			{
				return CollectingBundleReference;
			}
		}

		bool IBundleManager.CalibratingBundle
		{
			get
			{
				return CalibratingBundle;
			}
		}

		/// <summary>
		/// Exposes the same remote collection as a read-only ICollection view; the interface
		/// declares no setter.
		/// </summary>
		ICollection IBundleManager.BundleExcludedTransmitters
		{
			get { return _remoteManager.BundleExcludedTransmitters; }
		}
		/// <summary>
		/// Reads the remote value directly instead of going through the PinError override; the
		/// result is the same.
		/// </summary>
		double IBundleManager.PinError
		{
			get { return _remoteManager.PinError; }
		}
		#endregion properties
		#region methods
		void IBundleManager.ClearBundleReferenceCollection()
		{
			ClearBundleReferenceCollection();
		}

		void IBundleManager.StartBundleReferenceCollection()
		{
			StartBundleReferenceCollection();
		}

		void IBundleManager.StopBundleReferenceCollection()
		{
			StopBundleReferenceCollection();
		}

		void IBundleManager.BeginBundleCalibration()
		{
			BeginBundleCalibration();
		}

		void IBundleManager.RemoveBundleReference(string frameName, int index)
		{
			RemoveBundleReference(frameName, index);
		}

		void IBundleManager.Load(string profileName)
		{
			Load(profileName);
		}

		void IBundleManager.Save(string profileName)
		{
			Save(profileName);
		}

		void IBundleManager.ClearTransmitterPinning()
		{
			ClearTransmitterPinning();
		}

		/// <summary>
		/// Collection&lt;T&gt; implements ICollection, so the typed result is returned without
		/// conversion.
		/// </summary>
		ICollection IBundleManager.GetBundleReferences()
		{
			return GetBundleReferences();
		}

		ICollection IBundleManager.GetBundleProfiles()
		{
			return GetBundleProfiles();
		}

		/// <summary>
		/// Expects a BundlePinCoordinate; any other IBundlePinCoordinate implementation makes the
		/// cast throw InvalidCastException.
		/// </summary>
		IBundlePinResult IBundleManager.SetPinCoordinate(IBundlePinCoordinate coordinate)
		{
			return SetPinCoordinate((BundlePinCoordinate)coordinate);
		}

		/// <summary>
		/// Forwards to the override, which in turn calls the remote instance.
		/// </summary>
		bool IBundleManager.StartBundleRefineIterations()
		{
			return StartBundleRefineIterations();
		}

		void IBundleManager.CancelBundleIterationMonitoring()
		{
			CancelBundleIterationMonitoring();
		}

		/// <summary>
		/// The BundleGridSnapshot from the override is returned through its IBundleGridSnapshot
		/// interface.
		/// </summary>
		IBundleGridSnapshot IBundleManager.GetBundleGrid()
		{
			return GetBundleGrid();
		}
		#endregion methods
		#endregion IBundleManager Explicit Implementation
	}
}
