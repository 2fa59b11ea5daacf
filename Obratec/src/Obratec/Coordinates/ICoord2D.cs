using System;

namespace Obratec.Coordinates
{
	/// <summary>
	/// A point or vector in two dimensions (galvo positions, icons).
	/// </summary>
	public interface ICoord2D
	{
		double X{get;}
		double Y{get;}
		/// <summary>
		/// Length of the vector from the origin.
		/// </summary>
		double Magnitude{get;}
	}

	/// <summary>
	/// A point or vector in three dimensions (tool and laser coordinates).
	/// </summary>
	public interface ICoord3D
	{
		double X{get;}
		double Y{get;}
		double Z{get;}
		/// <summary>
		/// Length of the vector from the origin.
		/// </summary>
		double Magnitude{get;}
	}
}
