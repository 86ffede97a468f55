/*
 * Category name strings for properties, several starting with invisible zero-width spaces. These
 * names look like plain words on screen, yet they compare as different strings, and the number of
 * leading spaces changes how they order among themselves.
 */
namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    public static class AttributeCategoryNames
    {
        /// <summary>
        /// ES is one zero-width space, and the longer constants repeat it.
        /// </summary>
        const string ES = "\u200B";
        const string ES2 = ES + ES;
        const string ES3 = ES + ES + ES;
        const string ES4 = ES + ES + ES + ES;
        const string ES5 = ES4 + ES;

        public const string PARAMETERS_CATEGORY = ES3 + "Parameters"; // 200B200B200BParameters.
        public const string RELATIONS_CATEGORY = ES3 + "Relations"; // 200B200B200BRelations.

        public const string START_CATEGORY = ES2 + "Start"; // 200B200BStart
        public const string END_CATEGORY = ES + "End"; // 200BEnd 

        public const string SIMULATION_CATEGORY = "Simulation";
        public const string CONTROLLER_SETTINGS_CATEGORY = "Controller settings";
        public const string INFORMATION_CATEGORY = "Information";
        public const string APPEARANCE_CATEGORY = "Appearance";
    }
}
