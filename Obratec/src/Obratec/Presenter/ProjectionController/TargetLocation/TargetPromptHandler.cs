namespace Obratec.Presenter.ProjectionController.TargetLocation
{
	/// <summary>
	/// Asks the application to prompt the user to locate a target; the answer goes back in
	/// e.Response.
	/// </summary>
	public delegate void TargetPromptHandler(object sender, TargetPromptEventArgs e);
}
