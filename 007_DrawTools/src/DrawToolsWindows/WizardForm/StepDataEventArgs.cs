using System;
using DrawToolsWindows.WizardForm;

namespace DrawToolsWindows.WizardForm
{
	/// <summary>
	/// Args to pass to a WizardPage when being Activated
	/// </summary>
	public class WizardPageActivateArgs:EventArgs
	{
		/// <summary>
		/// Set only by the constructor and exposed without setters, so the args stay fixed once
		/// raised. Neither value is checked for null.
		/// </summary>
		WizardPage m_activePage;
		WizardStepType m_stepType;

		/// <summary>
		/// Last step activated
		/// </summary>
		public WizardPage ActivatedPage
		{
			get { return m_activePage; }
		}

		/// <summary>
		/// StepType for last progression
		/// </summary>
		public WizardStepType StepType
		{
			get { return m_stepType; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="page">Page being activated</param>
		/// <param name="step">StepType</param>
		public WizardPageActivateArgs(WizardPage page, WizardStepType step)
		{
			m_activePage=page;
			m_stepType=step;
		}
	}

	/// <summary>
	/// Args to pass to a WizardPage when the positioning change
	/// </summary>
	public class WizardPageChangeArgs:EventArgs
	{
		/// <summary>
		/// Same contents and rules as WizardPageActivateArgs: both values are fixed by the
		/// constructor and not checked for null.
		/// </summary>
		WizardPage m_activePage;
		WizardStepType m_stepType;


		/// <summary>
		/// StepType for last progression
		/// </summary>
		public WizardStepType StepType
		{
			get { return m_stepType; }
		}


		/// <summary>
		/// Last step activated
		/// </summary>
		public WizardPage ActivatedPage
		{
			get { return m_activePage; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="page">Page being activated</param>
		/// <param name="step">StepType</param>
		public WizardPageChangeArgs(WizardPage page, WizardStepType step)
		{
			m_activePage=page;
			m_stepType=step;
		}
	}

	/// <summary>
	/// Args to pass when a page is created
	/// </summary>
	public class WizardPageCreatedArgs:EventArgs
	{
		private System.Drawing.Size m_size;

		/// <summary>
		/// Size is a struct, so this holds a copy taken in the constructor; later changes to the
		/// caller's value do not reach it.
		/// </summary>
		public System.Drawing.Size Size
		{
			get { return m_size; }
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="size"></param>
		public WizardPageCreatedArgs(System.Drawing.Size size)
		{
			m_size=size;
		}
	}

	/// <summary>
	/// Args to pass then the FormWizard is Started
	/// </summary>
	public class WizardFormStartedArgs:EventArgs
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public WizardFormStartedArgs(){}
	}


}
