namespace Ralronix.Surveyor.ObjectModel {
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("4DE13161-0CEC-4e17-AF34-704E71A31193")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IFrame {
        IFrameData GetData();

        void SetProbeLed(bool on);

        void SetProbeTip(string name);

        IDatumPoint GetDatumPoint(string name);

        void SetDatumPoint(IDatumPoint datum);
    }

    [ComVisible(true)]
    [Guid("14FCC06D-4BF0-49ef-B18B-DD3F7CC89A1A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFrameEvents {
        [DispId(1)]
        void PositionChangedEvent(IFramePositionChangedEventArgs data);

        [DispId(2)]
        void ButtonPressedEvent(IProbeButtonEventArgs args);

        [DispId(3)]
        void DigitalIoFiredEvent(IDigitalIoEventArgs args);
    }
}
