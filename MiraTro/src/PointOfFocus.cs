/*
 * Holds a 3D point with its projector name and creation time, starting out marked invalid.
 */
using System;
using Obratec.Coordinates;

namespace MiraTro {

	public class PointOfFocus {
		public string projector;
		public Coord3D point;
		public DateTime timeStamp;
		public bool valid;

		public PointOfFocus() {
			this.projector = "";
			this.timeStamp = DateTime.Now;
			this.valid = false;
		}
	}
}
