using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.Processing;
using Obratec.CoreLaser.Projection.Projection2D.Controls;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Targets;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Lasers
{
	/// <summary>
	/// How a laser draws its display list.
	/// </summary>
	public enum LaserProjectionMode
	{
		Normal,
		Blanked
	}

	/// <summary>
	/// A projector seen in its own galvo coordinates: what it is, its galvos and parameters, and
	/// the 2-D display lists, cursors and menus it draws.
	/// </summary>
	public interface ILaser2D : IBindingSource
	{
		string SerialNumber{get;}
		string Name{get;}
		/// <summary>
		/// Degrees Celsius.
		/// </summary>
		double Temperature{get;}
		/// <summary>
		/// Seconds the laser has been on.
		/// </summary>
		double LaserOnTime{get;}
		DateTime ManufactureDate{get;}
		ILaserGalvo GalvoX{get;}
		ILaserGalvo GalvoY{get;}
		LaserParameterSet Parameters{get;set;}
		DynTimingData DynTiming{get;set;}
		/// <summary>
		/// The frame the laser is mounted on, or null.
		/// </summary>
		ILaserFrame ProjectorFrame{get;}
		ILaserFrame AddFrame();
		IBeamAutoFocus BeamAutoFocuser{get;}
		/// <summary>
		/// Creates an object of the given type (a Laser3D) working through this laser.
		/// </summary>
		object CreateLocalObject(Type type, object argument);
		ILaserTarget[] CreateLaserTarget(ITarget[] targets);
		ILaserTarget CreateLaserTarget(IToolTarget target);
		/// <summary>
		/// A new display list this laser draws, until it is disposed.
		/// </summary>
		IDisplayList2D GetDisplayList();
		ICursor2D GetCursor();
		/// <summary>
		/// A new projected menu (a Menu2D) of this laser.
		/// </summary>
		object GetProjectedMenu();
	}

	/// <summary>
	/// One galvo: its serial number and travel in counts.
	/// </summary>
	public interface ILaserGalvo
	{
		string SerialNumber{get;}
		double MinimumPosition{get;}
		double MaximumPosition{get;}
		double CenterPosition{get;}
	}

	/// <summary>
	/// A galvo with its linearity and response tables.
	/// </summary>
	[Serializable]
	public class LaserGalvo : BindingSource, ILaserGalvo
	{
		string			serialNumber;
		double			minimumPosition;
		double			maximumPosition;
		LinearityTable	linearityTable;
		ResponseTable	responseTable;

		public LaserGalvo(string serialNumber, double minimumPosition, double maximumPosition)
		{
			this.serialNumber		= serialNumber;
			this.minimumPosition	= minimumPosition;
			this.maximumPosition	= maximumPosition;
		}

		public string SerialNumber
		{
			get { return serialNumber; }
		}

		public double MinimumPosition
		{
			get { return minimumPosition; }
		}

		public double MaximumPosition
		{
			get { return maximumPosition; }
		}

		public double CenterPosition
		{
			get { return (minimumPosition + maximumPosition + 1) / 2; }
		}

		public LinearityTable LinearityTable
		{
			get { return linearityTable; }
			set { linearityTable = value; }
		}

		public ResponseTable ResponseTable
		{
			get { return responseTable; }
			set { responseTable = value; }
		}
	}

	/// <summary>
	/// Pairs of ideal and actual galvo counts measured across the travel.
	/// </summary>
	[Serializable]
	public class LinearityTable
	{
		int[]	ideal;
		int[]	actual;
		int		maximum;

		public LinearityTable(int[] ideal, int[] actual, int maximum)
		{
			this.ideal		= ideal;
			this.actual		= actual;
			this.maximum	= maximum;
		}
	}

	/// <summary>
	/// The step response of a galvo sampled at the scan rate, and the servo bandwidth.
	/// </summary>
	[Serializable]
	public class ResponseTable
	{
		double[]	data;
		int			bandwidth;
		double		scanRate;

		public ResponseTable(double[] data, int bandwidth, double scanRate)
		{
			this.data		= data;
			this.bandwidth	= bandwidth;
			this.scanRate	= scanRate;
		}

		public double[] Data
		{
			get { return data; }
		}

		public int Bandwidth
		{
			get { return bandwidth; }
		}

		public double ScanRate
		{
			get { return scanRate; }
		}
	}

	/// <summary>
	/// The motorised beam focus of a projector (distances in feet).
	/// </summary>
	public interface IBeamAutoFocus
	{
		bool HasBeamAutoFocus{get;}
		double GetBeamFocusDistance();
		/// <summary>
		/// Moves the focus and returns the distance reached.
		/// </summary>
		double SetBeamFocusDistance(double distance);
	}

	/// <summary>
	/// Finds the projectors on one kind of connection.
	/// </summary>
	public interface ILaserDriver
	{
		/// <summary>
		/// Serial numbers of the projectors found.
		/// </summary>
		string[] Search();
		/// <summary>
		/// The projector of that serial number.
		/// </summary>
		ILaser2D Create(string serialNumber);
	}
}
