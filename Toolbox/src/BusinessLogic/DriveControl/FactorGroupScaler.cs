/*
 * Links object dictionary entries whose scaling expressions mention factor_pos, factor_vel or
 * factor_acc to their drive's factor group, and converts raw values to and from the drive's
 * current user units. EvaluateEntry must register an entry in the shared dictionary of the single
 * instance before ScalingExpression, Scale or ReverseScale treat it as scaled. Entries that are
 * not registered get a factor of 1. The factor is recomputed from the factor group on every call,
 * so unit changes apply without registering again.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
	using System.Collections.Generic;
	using DeviceImplementation;
	using System.Text.RegularExpressions;
	using System;

	internal class FactorGroupScaler : IOdeScaler
	{
		private enum FactorGroupScale : byte
		{
			None,
			FactorPosScale,
			FactorVelScale,
			FactorAccScale
		}

		private class ScalingInfo
		{
			public readonly DriveDevice device;
			public readonly FactorGroupScale scale;
			/// <summary>
			/// The factor group is looked up on each access rather than stored, so it always
			/// reflects the drive's present settings.
			/// </summary>
			public FactorGroup factorGroup { get { return DriveControlDs402.GetDriveControl(device).FactorGroup; } }

			public ScalingInfo(DriveDevice device, FactorGroupScale scale)
			{
				this.device = device;
				this.scale = scale;
			}
		}

		/// <summary>
		/// An entry is registered at most once, because EvaluateEntry returns early for keys
		/// already present.
		/// </summary>
		private Dictionary<ODEBasic, ScalingInfo> m_scalings;

		public String ScalingExpression(ODEBasic ode)
		{
			if (!m_scalings.ContainsKey(ode))
				return string.Empty;
			return GetExpression(ode);
		}

		public IEnumerable<ODEBasic> ScalingParameters
		{
			get { return m_scalings.Keys; }
		}

		private static readonly Regex factorPosRegex = new Regex("factor_pos");
		private static readonly Regex factorVelRegex = new Regex("factor_vel");
		private static readonly Regex factorAccRegex = new Regex("factor_acc");

		public static FactorGroupScaler Instance
		{
			get { return NestedSingleton.instance; }
		}

		private class NestedSingleton
		{
			/// <summary>
			/// The nested class delays creation until Instance is first read.
			/// </summary>
			internal static readonly FactorGroupScaler instance = new FactorGroupScaler();
			private NestedSingleton() { }
		}

		public static IOdeScaler Prototype
		{
			get { return Instance; }
		}

		private FactorGroupScaler()
		{
			m_scalings = new Dictionary<ODEBasic, ScalingInfo>();
		}

		public bool IsIdentity
		{
			get { return false; }
		}

		public void EvaluateEntry(ODEBasic ode, Device device, String expression)
		{
			if (device.DeviceType != enumDeviceType.Drive)
				return;

			if (string.IsNullOrEmpty(expression))
				return;

			if (m_scalings.ContainsKey(ode))
				return;

			// Drives on a ProfiNet bus are left unregistered, so their entries stay unscaled.
			if (device.Bus.BusType == enumBusType.ProfiNetBus)
				return;

			FactorGroupScale scale = FactorGroupScale.None;

			// The patterns are unanchored, so any substring counts, and position is tested first:
			// an expression holding both factor_pos and factor_vel gets position scaling.
			if (factorPosRegex.Matches(expression).Count > 0)
				scale = FactorGroupScale.FactorPosScale;
			else if (factorVelRegex.Matches(expression).Count > 0)
				scale = FactorGroupScale.FactorVelScale;
			else if (factorAccRegex.Matches(expression).Count > 0)
				scale = FactorGroupScale.FactorAccScale;

			if (scale != FactorGroupScale.None)
			{
				var scaling = new ScalingInfo(device as DriveDevice, scale);
				m_scalings.Add(ode, scaling);
			}
		}

		public String GetExpression(ODEBasic ode)
		{
			// The indexer throws for an unregistered entry; ScalingExpression checks the key
			// before calling here.
			switch (m_scalings[ode].scale)
			{
				case FactorGroupScale.FactorPosScale:
					return "[factor_pos]";
				case FactorGroupScale.FactorVelScale:
					return "[factor_vel]";
				case FactorGroupScale.FactorAccScale:
					return "[factor_acc]";
				default:
					return string.Empty;
			}
		}

		public bool MatchesExpression(string expression)
		{
			// This is an exact, case-sensitive match against the bracketed tokens GetExpression
			// returns.
			return expression.Equals("[factor_pos]") || expression.Equals("[factor_vel]") || expression.Equals("[factor_acc]");
		}

		private Double ScalingFactor<T>(ObjectDictionaryEntry<T> ode)
		{
			if (!m_scalings.ContainsKey(ode))
				return 1.0;

			var scaling = m_scalings[ode];
			// The base factor is the reciprocal of the decimal factor, then converted from degree
			// units into the current unit; for example, a DecimalFactor of 1000 gives 0.001 before
			// conversion.
			Double factor = 1.0 / (uint)scaling.factorGroup.DecimalFactor;

			switch (scaling.scale)
			{
				case FactorGroupScale.FactorPosScale:
					factor = scaling.factorGroup.ConvertPosition(PositionUnits.Degree, scaling.factorGroup.CurrentPositionUnit, factor);
					break;
				case FactorGroupScale.FactorVelScale:
					factor = scaling.factorGroup.ConvertVelocity(VelocityUnits.DegreesPerSecond, scaling.factorGroup.CurrentVelocityUnit, factor);
					break;
				case FactorGroupScale.FactorAccScale:
					factor = scaling.factorGroup.ConvertAcceleration(AccelerationUnits.DegreesPerSecondSquared, scaling.factorGroup.CurrentAccelerationUnit, factor);
					break;
			}
			return factor;
		}

		public Double Scale<T>(ObjectDictionaryEntry<T> ode)
		{
			Double factor = ScalingFactor(ode);

			// A factor of exactly 1.0 covers unregistered entries, so the dictionary lookup below,
			// which would throw for them, is skipped and the unit is left unchanged.
			if (factor == 1.0)
				return Convert.ToDouble(ode.Value);

			switch (m_scalings[ode].scale)
			{
				case FactorGroupScale.FactorPosScale:
					ode.Unit = Util.EnumHelper.GetDescription(m_scalings[ode].factorGroup.CurrentPositionUnit);
					break;
				case FactorGroupScale.FactorVelScale:
					ode.Unit = Util.EnumHelper.GetDescription(m_scalings[ode].factorGroup.CurrentVelocityUnit);
					break;
				case FactorGroupScale.FactorAccScale:
					ode.Unit = Util.EnumHelper.GetDescription(m_scalings[ode].factorGroup.CurrentAccelerationUnit);
					break;
			}

			return factor * Convert.ToDouble(ode.Value);
		}

		public T ReverseScale<T>(ObjectDictionaryEntry<T> ode, Double value)
		{
			Double factor = ScalingFactor(ode);

			// For example, a factor of 0.001 gives 1000, so 2.5 user units becomes 2500 raw.
			Double invFactor = 1 / factor;

			try
			{
				// If the conversion to T fails, for instance on overflow, the default value of T
				// is returned.
				return (T)Convert.ChangeType(invFactor * Convert.ToDouble(value), typeof(T));
			}
			catch (System.Exception)
			{
				return default(T);
			}
		}

		/// <summary>
		/// The expression is ignored and every caller shares the singleton.
		/// </summary>
		public IOdeScaler CreateInstance(string expression)
		{
			return Instance;
		}
	}
}
