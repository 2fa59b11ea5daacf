/*
 * Defines how the controller works with a target: the descriptor reports name, version, accepted
 * input and output geometry types and settings, and creates instances; an instance is started with
 * BeginExecute on a ClrController, reports through status, progress and finished events, and can
 * be cancelled or reset.
 */
using System;
using System.Drawing;

namespace Ralronix.CLR.Controller
{
	public interface ITarget
	{
		ITargetDescriptor TargetDescriptor { get; }
		void BeginExecute( ClrController controller );
		void CancelExecution();
		bool IsExecuting { get; }
		void Reset();
		TargetInputGeometry InputGeometry { get; set; }
		void SetSettingValue( string strName, object value );
		object GetSettingValue( string strName );
		event System.EventHandler<TargetStatusEventArgs> OnTargetStatus;
		event System.EventHandler<TargetOutputGeometry> OnTargetProgress;
		event System.EventHandler<TargetOutputGeometry> OnTargetFinished;
	}

	public interface ITargetDescriptor
	{
		string Name { get; }
		string LocalizedName { get; }
		string Description { get; }
		int[] Version { get; }
		Type TargetType { get; }
		Type[] InputGeometryType { get; }
		Type[] OutputGeometryType { get; }

		SettingDescriptor[] Settings { get; }
		ITarget CreateNewTargetInstance();
		Icon TargetIcon { get; }
	}
}
