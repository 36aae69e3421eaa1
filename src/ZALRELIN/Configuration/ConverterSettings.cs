namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The Converter section: media conversion.
    /// </summary>
    public class ConverterSettings : SettingsSection
    {
        public ConverterSettings(ZalrelinConfig config)
            : base(config, "Converter")
        {
        }

        /// <summary>
        /// Where converted files go; emptied when the program ends.
        /// </summary>
        public string OutputDir
        {
            get { return GetPath("OutputDir", "ConverterOutput"); }
        }

        public int MaxSimultaneousTasks
        {
            get { return GetInt("MaxSimultaneousTasks", 1); }
        }
    }
}
