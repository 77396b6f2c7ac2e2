namespace SafetyAudit.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx, in the shape the resource generator writes.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("SafetyAudit.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ApplicationTitle
        {
            get { return ResourceManager.GetString("ApplicationTitle", resourceCulture); }
        }

        internal static string ApplicationVersion
        {
            get { return ResourceManager.GetString("ApplicationVersion", resourceCulture); }
        }

        internal static string ApplicationManufacturer
        {
            get { return ResourceManager.GetString("ApplicationManufacturer", resourceCulture); }
        }

        internal static string ConnectString
        {
            get { return ResourceManager.GetString("ConnectString", resourceCulture); }
        }

        internal static string DefaultAdminPassword
        {
            get { return ResourceManager.GetString("DefaultAdminPassword", resourceCulture); }
        }
    }
}
