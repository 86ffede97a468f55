/*
 * Holds a wizard page's location and its current and previous page indices.
 */
namespace Dorrevia.Toolbox.CurveEditor2.Wizards
{
    class WizardPageLocationChangedEventArgs
    {
        public WizardPageLocation PageLocation { get; set; }
        public int PageIndex { get; set; }
        public int PreviousPageIndex { get; set; }
    }
}
