/*
 * Flag enums: sync direction, where TwoWay is ModelToView and ViewToModel together (1 | 2 = 3),
 * and which target details to project.
 */
using System;

namespace Obratec.Presenter.ProjectionController.Synchronizers
{
	[Serializable]
	[Flags]
	public enum SyncDirection : ushort
	{
		ModelToView = 1,
		ViewToModel = 2,
		TwoWay = 3
	}
}

namespace Obratec.Presenter.ProjectionController.TargetLocation
{
	[Serializable]
	[Flags]
	public enum ProjectTargetOptions : ushort
	{
		None = 0,
		Position = 1,
		Name = 2
	}
}
