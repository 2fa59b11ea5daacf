using System;
using Obratec.Coordinates;

namespace Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.Processing
{
	/// <summary>
	/// Measured dynamics of both galvos of a projector and their galvo type; timing files
	/// (.dyn) and their SOAP form (.xml) hold it.
	/// </summary>
	[Serializable]
	public class DynTimingData
	{
		GalvoType		galvotype	= new GalvoType(0);
		DynGalvoData	xGalvoData	= new DynGalvoData();
		DynGalvoData	yGalvoData	= new DynGalvoData();

		public GalvoType Galvotype
		{
			get { return galvotype; }
			set { galvotype = value; }
		}

		public DynGalvoData XGalvoData
		{
			get { return xGalvoData; }
		}

		public DynGalvoData YGalvoData
		{
			get { return yGalvoData; }
		}
	}

	/// <summary>
	/// The step and ramp responses and the resonance of one galvo.
	/// </summary>
	[Serializable]
	public class DynGalvoData
	{
		public bool					ShapedRamp;
		public double				LinearityLimit;
		public double				RampInterval;
		public double				RampOvershoot;
		public double				SlewRate;
		public double				StepOvershoot;
		public int					RampNumber;
		public int					RampSize;
		public int					StepSize;
		public GalvoResponseEvent[]	StepResponses	= new GalvoResponseEvent[0];
		public GalvoResponseEvent[]	RampResponses	= new GalvoResponseEvent[0];
		public Resonance			Resonance		= new Resonance();

		public int NumSteps
		{
			get { return StepResponses.Length; }
		}

		public int NumRamps
		{
			get { return RampResponses.Length; }
		}
	}

	/// <summary>
	/// One sample of a galvo response: whether the laser is on, the step (counts) and the time.
	/// </summary>
	[Serializable]
	public class GalvoResponseEvent
	{
		public bool		On;
		public double	Step;
		public double	Time;

		public GalvoResponseEvent(bool on, double step, double time)
		{
			On		= on;
			Step	= step;
			Time	= time;
		}
	}

	/// <summary>
	/// The mechanical resonance of a galvo.
	/// </summary>
	[Serializable]
	public class Resonance
	{
		public double Frequency;
		public double PeakOffset;
		public double PeakEnergy;
		public double Decay;
	}

	/// <summary>
	/// The motor data of a galvo model, known by its ID.
	/// </summary>
	[Serializable]
	public class GalvoType
	{
		public int		ID;
		public Coord2D	MirrorInertia	= new Coord2D();
		public double	DriveVoltage;
		public double	Resistance;
		public double	TorqueConstant;
		public double	RotorInertia;
		public bool		Bridged;

		public GalvoType(int id)
		{
			ID = id;
		}

		public static GalvoType GetGalvoType(int id)
		{
			return new GalvoType(id);
		}
	}
}
