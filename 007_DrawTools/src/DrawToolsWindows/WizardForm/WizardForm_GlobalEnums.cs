/*
 * Declares the wizard form's shared types: button state flags, image positions, page and step
 * kinds, and delegate signatures for its started, page-created, activate and change events.
 */
using System;

namespace DrawToolsWindows.WizardForm
{
	/// <summary>
	/// Enabled and Visible combine; 3 means both and 0 neither.
	/// </summary>
	[Flags]
	public enum WizardButtonState
	{
		Enabled=1,
		Visible=2,
	}

	public delegate void WizardFormStartedHandler(object sender, WizardFormStartedArgs e);

	public enum WizardImagePosition
	{
		Left=0,
		Center=1,
		Right=2,
		Top=3,
		Middle=4,
		Bottom=5,
	}

	public delegate void WizardPageActivateHandler(object sender, WizardPageActivateArgs e);

	public delegate void WizardPageChangeHandler(object sender, WizardPageChangeArgs e);

	public delegate void WizardPageCreatedHandler(object sender, WizardPageCreatedArgs e);

	public enum WizardPageType
	{
		Start=0,
		Intermediate=1,
		Stop=2,
	}

	public enum WizardStepType
	{
		None=0,
		Previous=1,
		Next=2,
		Finished=3,
	}
}
