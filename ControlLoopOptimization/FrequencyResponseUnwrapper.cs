/*
 * Reads the measured input and output spectra from two drive objects and turns them into a
 * transfer function, one point per frequency. Each raw block is parsed into complex points, and
 * each output point is divided by the input point at the same index to give real, imaginary,
 * magnitude and phase values. When the device is offline, a read fails or the two point counts
 * differ, the result is an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.ControlLoopOptimization
{
    class FrequencyResponseUnwrapper
    {
        private static readonly ODMultiplexer inputSignalsMux = new ODMultiplexer(INPUT_SIGNALS_INDEX);
        private static readonly ODMultiplexer outputSignalsMux = new ODMultiplexer(OUTPUT_SIGNALS_INDEX);

        private const ushort INPUT_SIGNALS_INDEX = 0x3101;
        private const ushort OUTPUT_SIGNALS_INDEX = 0x3102;

        public DriveDevice Device { get; private set; }

        public FrequencyResponseUnwrapper(DriveDevice device)
        {
            Device = device;
        }

        public FreqResponsePoint[] GetUnwrappedData()
        {
            // U holds the input points and Y the output points; if either read fails it returns an
            // empty array, and the result is empty too unless both happen to be empty.
            FreqResponsePoint[] U = GetInputSignals();
            FreqResponsePoint[] Y = GetOutputSignals();

            FreqResponsePoint[] UY = Unwrap(U, Y);

            return UY;
        }

        /// <summary>
        /// Each point takes 8 bytes, a 4-byte float real part followed by a 4-byte float imaginary
        /// part, so a 16-byte block gives two points.
        /// </summary>
        private FreqResponsePoint[] GetPoints(byte[] bytes)
        {
            var result = new List<FreqResponsePoint>();

            for (int i = 0; i < bytes.Length; i += 8)
            {
                var point = new FreqResponsePoint { real = BitConverter.ToSingle(bytes, i), imag = BitConverter.ToSingle(bytes, i + 4) };
                result.Add(point);
            }

            return result.ToArray();
        }

        private FreqResponsePoint[] GetInputSignals()
        {
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online) return new FreqResponsePoint[0];

            if (Device.ReadSync(inputSignalsMux, out byte[] inputSignalBytes) != 0)
            {
                return new FreqResponsePoint[0];
            }

            return GetPoints(inputSignalBytes);
        }

        private FreqResponsePoint[] GetOutputSignals()
        {
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online) return new FreqResponsePoint[0];

            if (Device.ReadSync(outputSignalsMux, out byte[] outputSignalBytes) != 0)
            {
                return new FreqResponsePoint[0];
            }
            return GetPoints(outputSignalBytes);
        }

        private FreqResponsePoint[] Unwrap(FreqResponsePoint[] U, FreqResponsePoint[] Y)
        {
            // Points are paired by index, so the two arrays must have the same length.
            if (U.Length != Y.Length) return new FreqResponsePoint[0];

            int N = U.Length;

            var G = new FreqResponsePoint[N];

            for (int i = 0; i < N; i++)
            {
                G[i] = CalculateResponse(U[i], Y[i]);
            }
            return G;
        }

        /// <summary>
        /// Computes G = Y / U as Y times the conjugate of U over |U|². For U = 1 + 1i and Y = 2 +
        /// 0i, d = 2, g_re = 1 and g_im = -1, so the magnitude is about 1.414 and the phase is -π/4
        /// radians. A zero U gives d = 0 and non-finite results, because double division does not
        /// throw.
        /// </summary>
        private FreqResponsePoint CalculateResponse(FreqResponsePoint U, FreqResponsePoint Y)
        {
            double g_re, g_im;
            var d = (U.real * U.real) + (U.imag * U.imag);
            var inv_d = 1 / d;
            g_re = ((Y.real * U.real) + (Y.imag * U.imag)) * inv_d;
            g_im = ((Y.imag * U.real) - (Y.real * U.imag)) * inv_d;

            FreqResponsePoint result;
            result.magnitude = Math.Sqrt(g_re * g_re + g_im * g_im);
            result.phase = Math.Atan2(g_im, g_re);

            result.real = g_re;
            result.imag = g_im;
            return result;
        }
    }
}
