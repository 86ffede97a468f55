using System;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards
{
    /// <summary>
    /// One page of a WizardDialog. Load runs each time the page is shown; on Next or Finish the
    /// page must be valid and Run must succeed; Save runs for every page when the wizard finishes,
    /// Cancel when it is cancelled.
    /// </summary>
    public interface IWizardPage
    {
        UserControl Content { get; }

        bool IsBusy { get; }

        bool PageValid { get; }

        string ValidationMessage { get; }

        string Title { get; }

        void Cancel();

        void Load();

        bool Run();

        void Save();
    }

    /// <summary>
    /// What a page may know about its wizard.
    /// </summary>
    public interface IWizard
    {
        /// <summary>
        /// Raised when Finish succeeded, after every page saved.
        /// </summary>
        event EventHandler WizardCompleted;
    }

    /// <summary>
    /// Where the current page stands in the page sequence.
    /// </summary>
    public enum WizardPageLocation
    {
        Start,
        Middle,
        End
    }
}
