namespace Dorrevia.Toolbox.Properties
{
    internal sealed partial class Settings
    {
        /// <summary>
        /// Mono's settings provider writes a setting that still holds its default value as an empty
        /// value, which then reads back empty (an empty address, a zero timeout). Assigning each value
        /// to itself first makes every setting be written as it is.
        /// </summary>
        public override void Save()
        {
            foreach (global::System.Configuration.SettingsProperty property in this.Properties)
            {
                this[property.Name] = this[property.Name];
            }

            base.Save();
        }
    }
}
