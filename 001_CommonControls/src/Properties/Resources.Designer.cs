namespace CommonControls.Properties
{
    /// <summary>
    /// Strongly-typed access to Properties/Resources.resx (CommonControls.Properties.Resources).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("CommonControls.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap MessageValid
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("MessageValid"); }
        }

        internal static global::System.Drawing.Bitmap MessageInvalid
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("MessageInvalid"); }
        }
    }
}
