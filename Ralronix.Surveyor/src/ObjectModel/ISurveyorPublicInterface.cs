/*
 * Dual COM entry point for clients. It reports connection state, connects with a key, initializes
 * from a URI, exposes the IEnvironment, and opens, closes or marks captured points on a per-frame
 * status form by frame name.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralronix.Surveyor.ObjectModel {

    [ComVisible(true)]
    [Guid("D9AFFF40-4A46-4226-8E4D-61C519A6BB7B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISurveyorPublicInterface {

        bool Connected {
            get;
        }

        void Connect(String key);

        void Initialize(String uri);

        IEnvironment Environment {
            get;
        }

        void OpenSimpleFrameStatusForm(string frameName, int locationX, int locationY, int width, int height);

        void CloseSimpleFrameStatusForm(string frameName);

        void IndicatePointCapturedForFrameOnForm(String frameName);
    }
}
