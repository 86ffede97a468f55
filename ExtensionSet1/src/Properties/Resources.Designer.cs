namespace Dorrevia.Toolbox.ExtensionSet1.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("Dorrevia.Toolbox.ExtensionSet1.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap error_delete
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("error_delete", resourceCulture); }
        }

        internal static System.Drawing.Bitmap error_go
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("error_go", resourceCulture); }
        }

        internal static System.Drawing.Bitmap info
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("info", resourceCulture); }
        }
    }
}
