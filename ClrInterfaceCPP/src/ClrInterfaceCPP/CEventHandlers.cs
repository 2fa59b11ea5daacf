/*
 * Small holder classes, each pairing a native event pointer with, for some of them, the managed
 * controller or keyboard hook it relates to. Module1's worker setters turn instances of these
 * classes into COM IUnknown references and store them in a native worker.
 */
using Ralronix.CLR.Comm;
using Ralronix.CLR.Controller;
using Ralronix.CLR.UI.ClrCtrls;
namespace ClrInterfaceCPP
{
    internal class CEventHandlerSNR
    {
        unsafe CEventSNRMsg* _pfn;
        public unsafe CEventHandlerSNR(CEventSNRMsg* pfn)
        {
            _pfn = pfn;
        }
    }

    internal class CEventHandlerEnvironment
    {
        unsafe CEventEnvironmentMsg* _pfn;
        public unsafe CEventHandlerEnvironment(CEventEnvironmentMsg* pfn)
        {
            _pfn = pfn;
        }
    }

    internal class CEventHandlerClass
    {
        /// <summary>
        /// This is the type kept in the worker's indexed slots, which ReleaseWorker clears for
        /// indices 0 to 2.
        /// </summary>
        unsafe CEventNoArgs* _pfn;
        public unsafe CEventHandlerClass(CEventNoArgs* pfn)
        {
            _pfn = pfn;
        }
    }

    internal class CEventHandlerConnect
    {
        ClrController m_pController;
        unsafe CEventConnect* _pfn;
        public unsafe CEventHandlerConnect(ClrController pController, CEventConnect* pfn)
        {
            m_pController = pController;
            _pfn = pfn;
        }
    }

    internal class CEventHandlerRawPosition
    {
        unsafe CEventPosition* _pfn;
        public unsafe CEventHandlerRawPosition(CEventPosition* pfn)
        {
            _pfn = pfn;
        }
    }

    internal class CEventHandlerOnKeyboardEvent
    {
        /// <summary>
        /// Keeps the keyboard hook referenced for as long as this handler object lives.
        /// </summary>
        KeyboardHookClr m_pKeyboard;
        unsafe CEventKeyboardEvent* _pfn;
        public unsafe CEventHandlerOnKeyboardEvent(KeyboardHookClr pKeyboard, CEventKeyboardEvent* pfn)
        {
            m_pKeyboard = pKeyboard;
            _pfn = pfn;
        }
    }
};
