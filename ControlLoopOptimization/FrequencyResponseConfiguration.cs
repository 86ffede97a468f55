/*
 * Groups the settings for one frequency response run: mode, excitation control loop mode,
 * amplitude value with its mode, and the frequencies to use.
 */
using System.Collections.ObjectModel;
using Dorrevia.Toolbox.ControlLoopOptimization.Tools.FrequencyResponse;

namespace Dorrevia.Toolbox.ControlLoopOptimization
{
	internal struct FrequencyResponseConfiguration
	{
		public FrequencyResponseMode Mode { get; set; }
		public ExcitationControlLoopMode ControlLoopMode { get; set; }
		public FrequencyResponseAmplitudeMode AmplitudeMode { get; set; }
		public float Amplitude { get; set; }
		/// <summary>
		/// Copying this struct copies only the collection reference, so copies share one frequency
		/// list.
		/// </summary>
		public ReadOnlyCollection<double> Frequencies { get; set; }
	}
}
