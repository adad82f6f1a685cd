namespace HL7Receiver.Properties
{
    /// <summary>
    /// Strongly typed access to Properties/Resources.resx (the tray icon and the Start/Stop menu
    /// images).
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
                    resourceMan = new global::System.Resources.ResourceManager("HL7Receiver.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Icon reciver
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("reciver"); }
        }

        internal static global::System.Drawing.Bitmap StartService
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("StartService"); }
        }

        internal static global::System.Drawing.Bitmap StopService
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("StopService"); }
        }
    }
}
