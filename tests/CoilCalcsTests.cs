/*
 * These xUnit tests check CoilCalcs against values worked by hand. They cover sheet inductance
 * with Rosa corrections, a single loop, skin-effect internal inductance, helix geometry, the
 * minimum-coil search and L/D sweep, Phi table interpolation, AC resistance, resonances, surface
 * temperature, and the clamping in CoilInput's index setters. Most tests build a bare CoilInput,
 * while designInput gives a realistic one. near compares values with a relative tolerance.
 */
namespace OptiCoil.Tests {
    using System;
    using System.Linq;
    using Xunit;

    public class CoilCalcsTests {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own CoilCalcs.
        /// </summary>
        readonly CoilCalcs calc = new CoilCalcs();

        // as the designer's window fills it
        static CoilInput designInput() {
            var input = new CoilInput();
            input.platingIdx = 0;
            input.insulationIdx = 1;
            input.coolantIdx = 0;
            input.LDidx = 1;
            input.testCidx = 24;
            input.freq = 1e6;
            input.turns = 10;
            input.wireDiam = 1e-3;
            input.L_design = 5e-6;
            input.current = 2;
            return input;
        }

        /// <summary>
        /// The tolerance is relative, so an expected value of 0 passes only on exact equality. For
        /// expected 5e-6 and relTol 1e-5, a difference of up to 5e-11 is allowed.
        /// </summary>
        static void near(double expected, double actual, double relTol) {
            Assert.True(Math.Abs(actual - expected) <= relTol * Math.Abs(expected),
                "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void InductanceIsNagaokaSheetWithRosaCorrections() {
            var input = new CoilInput { turns = 10, wireDiam = 1e-3 };
            // With freq 0 there is no internal-inductance term, so only the geometric formula is
            // compared.
            input.freq = 0;
            double D = 0.1, len = 0.1, pitch = 0.01;
            // Nagaoka's coefficient is 0.6884 at D/l = 1; Rosa's Km for 10 turns is 0.2664
            double sheet = Const.mu0 * Math.PI * 100 * D * D / (4 * len) * 0.6884;
            // The pitch is len/turns = 0.01 m, so 2*pitch/wireDiam is 20 and Ks = 1.25 - ln 20 ≈
            // -1.75.
            double Ks = 1.25 - Math.Log(2 * pitch / input.wireDiam);
            double expected = sheet - Const.mu0 * D / 2 * 10 * (Ks + 0.2664);
            near(expected, calc.InductanceCalc(D, len, input), 2e-4);

            // The unrolled helix is 10πD around and len long, and the stretched-coil form should
            // give the same inductance from that wire length.
            double wire = Math.Sqrt(Math.Pow(Math.PI * 10 * D, 2) + len * len);
            near(expected, calc.inductanceStretchedCoil(wire, len, input), 2e-4);
        }

        [Fact]
        public void OneTurnIsTakenAsALoop() {
            var input = new CoilInput { turns = 1, wireDiam = 1e-3 };
            input.freq = 0;
            double R = 0.05, a = 0.5e-3;
            // The loop formula uses the wire radius a = 0.5 mm and diameter 2R, with a coil length
            // of 0.
            near(Const.mu0 * R * (Math.Log(8 * R / a) - 1.75), calc.InductanceCalc(2 * R, 0, input), 1e-3);
        }

        [Fact]
        public void PitchBelowWireIsTakenAsCloseWound() {
            var input = new CoilInput { turns = 10, wireDiam = 1e-3 };
            input.freq = 0;
            // s is the sine of the helix angle at a pitch of one wire diameter, which gives a
            // close-wound length of about 10.00005 mm. The 2 mm length (0.2 mm pitch) must give
            // the identical inductance.
            double D = 0.1, s = input.wireDiam / (Math.PI * D);
            double closeWound = 10 * input.wireDiam / Math.Sqrt(1 - s * s);
            near(calc.InductanceCalc(D, closeWound, input), calc.InductanceCalc(D, 0.002, input), 1e-12);
        }

        [Fact]
        public void InternalInductanceOnlyWhenFreqAboveZero() {
            var input = new CoilInput { turns = 10, wireDiam = 1e-3 };
            double D = 0.1, len = 0.1;
            // The input keeps its default frequency here, so this value includes the skin-effect
            // term.
            double L1MHz = calc.InductanceCalc(D, len, input);
            input.freq = 0;
            double Ldc = calc.InductanceCalc(D, len, input);
            Assert.False(double.IsNaN(Ldc));
            // at high frequency the wire's internal inductance Const.mu0/(8 pi) per metre drops to
            // Const.mu0*delta/(2 pi d)
            double delta = Math.Sqrt(1.7241e-8 / (Math.PI * Const.mu0 * 1e6));
            double wire = 10 * Math.PI * D / Math.Cos(Math.Atan(len / 10 / (Math.PI * D)));
            double expected = wire * (Const.mu0 / (2 * Math.PI) * delta / input.wireDiam - Const.mu0 / (8 * Math.PI));
            // mu0/(2π)·delta/d is about 1.3e-8 against 5e-8 for mu0/(8π), so the 1 MHz inductance
            // is expected to be lower than the DC value.
            near(expected, L1MHz - Ldc, 0.02);
        }

        [Fact]
        public void CloseWoundLengthAndWireLengthFollowTheHelix() {
            // turns touch where the pitch times cos(helix angle) equals the insulated wire
            double w = 1e-3 + 2 * 0.1e-3, s = w / (Math.PI * 0.1);
            near(10 * w / Math.Sqrt(1 - s * s), calc.lengthCloseWound(0.1, 1e-3, 0.1e-3, 10), 1e-12);
            // A single turn has no close-wound length.
            Assert.Equal(0, calc.lengthCloseWound(0.1, 1e-3, 0.1e-3, 1));

            double psi = Math.Atan(0.05 / (10 * Math.PI * 0.1));
            near(Math.Sqrt(Math.PI * Math.PI + 0.05 * 0.05), calc.wireLength(0.1, psi, 10), 1e-12);
        }

        [Fact]
        public void FindCoilMinimaGivesCloseWoundCoilOfDesignInductance() {
            var input = designInput();
            var min = calc.findCoilMinima(input);
            Assert.True(min.LD_min > 0);
            // The test passes 2.54e-4 m as the insulation thickness for designInput's
            // insulationIdx 1.
            near(calc.lengthCloseWound(min.diam_min, 1e-3, 2.54e-4, 10), min.length_min, 1e-9);
            near(min.length_min / min.diam_min, min.LD_min, 1e-12);
            near(input.L_design, calc.InductanceCalc(min.diam_min, min.length_min, input), 1e-5);
        }

        [Fact]
        public void FindCoilMinimaFailsWhenNoCoilCanBeWound() {
            var input = designInput();
            input.wireDiam = 0.1e-3;
            input.insulationIdx = 5;
            // Thin wire with insulationIdx 5 is expected to return the -1 marker.
            Assert.Equal(-1, calc.findCoilMinima(input).LD_min);
        }

        [Fact]
        public void SweepGivesSortedRowsAtDesignInductance() {
            var input = designInput();
            var min = calc.findCoilMinima(input);
            var rows = calc.calcQvsLDList(input, min, new Flags());
            // Rows must be strictly ascending in L/D and stay within LD_min to LD_max.
            Assert.True(rows.Count > 400);
            Assert.True(rows.First().LDratio >= min.LD_min && rows.Last().LDratio <= input.LD_max);
            for (int i = 0; i < rows.Count; i++) {
                var r = rows[i];
                if (i > 0) Assert.True(r.LDratio > rows[i - 1].LDratio);
                near(input.L_design, r.Lcalculated, 1e-5);
                near(r.calculatedDiam * r.LDratio, r.calculatedLength, 1e-12);
                // Q = ωL/Rac at 1 MHz, so Rac can be recovered from Q.
                near(2 * Math.PI * 1e6 * input.L_design / r.Q, r.Rac, 1e-5);
                // The 4 is current² for 2 A. It is divided by still-air cooling of 14.7 times the
                // wire surface π·1 mm·wireLength.
                near(input.Tamb + 4 * r.Rac / (14.7 * Math.PI * 1e-3 * r.wireLength), r.Tsurface, 1e-9);
                // stretching lowers the inductance, so the test resonance rises
                Assert.True(r.dInd_dLen < 0 && r.dF_dLen > 0 && r.selfres > 0);
            }
        }

        [Fact]
        public void CancelCutsTheSweepShort() {
            var input = designInput();
            var flags = new Flags { cancelCalcs = true };
            // The flag is already set when the sweep starts, and the test expects it to stop
            // within 50 rows.
            Assert.True(calc.calcQvsLDList(input, calc.findCoilMinima(input), flags).Count < 50);
        }

        [Fact]
        public void LookupPhiInterpolatesTheTable() {
            // len/D 1, close-wound is a table entry
            Assert.Equal(5.55, calc.lookup_Phi(1, 1, 1, 1), 9);
            // len/D 0.45 (rows 0.4 and 0.6), pitch/dwire halfway between 1.111 and 1.25
            double lo = 3.99 + 0.25 * (4.11 - 3.99), hi = 2.97 + 0.25 * (3.10 - 2.97);
            // 0.45 lies a quarter of the way from row 0.4 to row 0.6, so each pitch column is
            // weighted by 0.25. The two column results are then averaged because the pitch ratio
            // sits halfway.
            Assert.Equal((lo + hi) / 2, calc.lookup_Phi(0.45, 1, (1.111 + 1.25) / 2, 1), 9);
        }

        [Fact]
        public void LookupPhiIsOneWithoutNeighbours() {
            // Zero length falls outside the table, and the result is expected to be 1.0.
            Assert.Equal(1.0, calc.lookup_Phi(0, 0.1, 0, 1e-3));
            // a pitch below the wire is outside the table
            Assert.Equal(1.0, calc.lookup_Phi(0.1, 0.1, 0.5e-3, 1e-3));
        }

        [Fact]
        public void OneTurnAcResistanceIsRdcTimesAreaOverSkinLayer() {
            // a new input keeps annealed copper at 1 MHz
            var input = new CoilInput { turns = 1, wireDiam = 1e-3, L_design = 3e-7 };
            double wl = Math.PI * 0.1, a = 0.5e-3, skin;
            double rac = calc.ACresistance(input, wl, 1.5, out skin);
            double delta = Math.Sqrt(1.7241e-8 / (Math.PI * 0.99999044 * Const.mu0 * 1e6));
            double rdc = 1.7241e-8 * wl / (Math.PI * a * a);
            // z is the full cross-section over the skin annulus, about 4.06 for δ ≈ 66 µm and a
            // 0.5 mm radius.
            double z = a * a / (a * a - (a - delta) * (a - delta));
            near(delta, skin, 1e-9);
            near(rdc * z, rac, 1e-9);
        }

        [Fact]
        public void ResonancesFollowTestCapacitorAndPitch() {
            var input = new CoilInput();
            input.testCidx = 24;    // 100 pF
            var res = new CoilResult { Lcalculated = 1e-6, dInd_dLen = -1e-8 };
            // 1 µH with 100 pF gives about 15.9 MHz.
            double f0 = 1 / (2 * Math.PI * Math.Sqrt(1e-6 * 100e-12));
            near(f0, calc.findTestResonance(input, res), 1e-9);
            // Adding dInd_dLen gives 0.99 µH, which is expected to raise the resonance by about 80
            // kHz.
            near(1 / (2 * Math.PI * Math.Sqrt(0.99e-6 * 100e-12)) - f0, calc.findOffsetTestResonance(input, res), 1e-6);

            // a pitch below the wire is taken as the wire diameter
            var close = new CoilResult { wireLength = Math.PI, calculatedDiam = 0.1, pitch = 0.2e-3 };
            var touching = new CoilResult { wireLength = Math.PI, calculatedDiam = 0.1, pitch = 1e-3 };
            double selfres = calc.selfResonance(input, touching);
            Assert.True(selfres > 0);
            // The results must be exactly equal, not merely close.
            Assert.Equal(selfres, calc.selfResonance(input, close));
        }

        [Fact]
        public void SurfaceTemperatureRisesByDissipationOverCooling() {
            // still air, 14.7 W/m^2/K, on a new input
            near(20 + 0.1 / (14.7 * 0.005), calc.CoilTemperature(new CoilInput(), 0.1, 0.005), 1e-12);
        }

        [Fact]
        public void GuessNInvertsTheSheetInductance() {
            double L = Const.mu0 * Math.PI * 100 * 0.01 / (4 * 0.1) * 0.6884;    // 10 turns, D = l = 0.1 m
            // 10 turns are expected back within 0.5%.
            near(10, calc.guessN(L, 0.1, 1.0), 0.005);
        }

        [Fact]
        public void ReactanceConvertsBothWays() {
            // 1 µH at 1 MHz is 2π ohms.
            near(2 * Math.PI, calc.LtoX(1e-6, 1e6), 1e-12);
            near(1e-6, calc.XtoL(2 * Math.PI, 1e6), 1e-12);
        }

        [Fact]
        public void IndexSettersClampIntoTheirTables() {
            var input = new CoilInput();
            // 9 clamps to 3, and rho and mu then follow that entry.
            input.platingIdx = 9;
            Assert.Equal(3, input.platingIdx);
            Assert.Equal(2.824e-8, input.rho);
            Assert.Equal(1.00002212, input.mu);
            // A negative index clamps to 0, which has no insulation.
            input.insulationIdx = -4;
            Assert.Equal(0, input.insulationThickness);
            input.insulationIdx = 2;    // 20 mils
            near(5.08e-4, input.insulationThickness, 1e-12);
            input.coolantIdx = 1;
            Assert.Equal(36.0, input.k);
            input.LDidx = 7;
            Assert.Equal(10.0, input.LD_max);
            Assert.Equal(49, input.E12list.Count);
            // An index past the 49-entry list is expected to clamp, giving 10 nF.
            input.testCidx = 100;
            near(1e-8, input.testC, 1e-12);
            input.freq = 2e6;
            // omega is 2π·freq.
            Assert.Equal(4e6 * Math.PI, input.omega, 6);
        }
    }
}
