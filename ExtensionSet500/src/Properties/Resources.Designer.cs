namespace Dorrevia.Toolbox.ExtensionSet500.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Resources.resx.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Dorrevia.Toolbox.ExtensionSet500.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap AddFile_16x16_72
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("AddFile_16x16_72", resourceCulture); }
        }

        internal static System.Drawing.Bitmap CamEditorLogo_16
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CamEditorLogo_16", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Download
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Download", resourceCulture); }
        }

        internal static System.Drawing.Bitmap OpenFile
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("OpenFile", resourceCulture); }
        }

        internal static System.Drawing.Bitmap _112_RefreshArrow_Blue_16x16_72
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("_112_RefreshArrow_Blue_16x16_72", resourceCulture); }
        }

        internal static System.Drawing.Bitmap accept
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("accept", resourceCulture); }
        }

        internal static System.Drawing.Bitmap info
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("info", resourceCulture); }
        }

        internal static System.Drawing.Bitmap rado_negative
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("rado_negative", resourceCulture); }
        }

        internal static System.Drawing.Bitmap rado_normal
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("rado_normal", resourceCulture); }
        }

        internal static System.Drawing.Bitmap rado_optimal
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("rado_optimal", resourceCulture); }
        }

        internal static System.Drawing.Bitmap rado_positive
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("rado_positive", resourceCulture); }
        }

        internal static System.Drawing.Bitmap table_go
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("table_go", resourceCulture); }
        }
    }
}
