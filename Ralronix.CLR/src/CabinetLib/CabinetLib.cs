/*
 * Declares three event delegate types, each taking a sender object and its own event-args type.
 */
namespace Ralronix.CLR.CabinetLib
{
    public delegate void ExtractOpenHandler(object sender, ExtractOpenHandlerEventArgs args);
    public delegate void ExtractCloseHandler(object sender, ExtractCloseHandlerEventArgs args);
    public delegate void ExtractErrorHandler(object sender, ExtractErrorHandlerEventArgs strErrMsg);
}
