namespace OptiCoil {
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Windows.Forms;
    using System.Threading.Tasks;
    using System.Linq;

    // ============= Classes =============================================================

    public class Flags {
        public bool makeGraph = false;      // only create graph if actively needed!
        /// <summary>
        /// Volatile so that the parallel workers see a cancel request without locking.
        /// </summary>
        public volatile bool cancelCalcs = false;
        public volatile bool flThreadStop = false;
        public object locker = new object();
        public volatile bool qAthreadAvailable = true;
        public volatile bool flThreadAvailable = true;
    }

    public class Const {
        public const int num_calcs = 500;
        public const int max_iterations = 1000;
        public const double TwoPi = 2 * Math.PI;
        public const double RadToDeg = 180.0 / Math.PI;
        public const double c0 = 2.9979245800E+8;    // speed of light
        public const double mu0 = Math.PI * 4E-7;     // 4pi E-7
    }

    public class CoilInput {    // structure for storing requested coil parameters
        public double rho = 0.0;
        public double mu = 1.0;
        int _platingIdx;
        public int platingIdx {   // copper (annealed, hard-drawn), silver, aluminum (overhead)
            get { return _platingIdx; }
            set {
                // Every index setter clamps into its table and refreshes the derived field; the
                // constructor runs the plating and coolant setters once for the defaults.
                _platingIdx = clamp(value, conductivity.Length - 1);
                rho = conductivity[_platingIdx];
                mu = permeability[_platingIdx];
            }
        }
        public string[] material = { "Cu, annealed", "Cu, hard-drawn", "Ag", "Al" };
        /// <summary>
        /// These values go into rho and are used as resistivity in ohm-metres.
        /// </summary>
        public double[] conductivity = { 1.7241E-8, 1.771E-8, 1.59E-8, 2.824E-8 };  //conductivity, siemens
        public double[] permeability = { 0.99999044, 0.99999044, 0.99997380, 1.00002212 };
        public double wireDiam = 1e-3;
        public double insulationThickness = 0.0;
        int _insulationIdx;
        public int insulationIdx {     // stringVarnish
            get { return _insulationIdx; }
            set {
                _insulationIdx = clamp(value, insulations.Length - 1);
                insulationThickness = insulations[_insulationIdx]*2.54e-5; //0.0 mils, 10mils, 20mils, 30mils, 40mils, 50mils
            }
        }
        public double[] insulations = { 0, 10.0, 20.0, 30.0, 40.0, 50.0};
        public double k = 0.0;
        int _coolantIdx;
        public int coolantIdx {  // conduction coefficient of cooling gas
            get { return _coolantIdx; }
            set {
                _coolantIdx = clamp(value, Kheat.Length - 1);
                k = Kheat[_coolantIdx];
            }
        }
        public string[] coolant = { "Air, still", "Air, convection", "Air, forced flow" }; // W/m^2/K
        public double[] Kheat = { 14.7, 36.0, 50.0 };  // W/m^2/K
        public double Tamb = 20;    // deg C
        double _freq = 1.0E6;
        /// <summary>
        /// omega follows freq through this setter, which the constructor also runs.
        /// </summary>
        public double freq { get { return _freq; } set { _freq = value; omega = _freq*Const.TwoPi; } } // angular frequency 2*pi
        public double omega = 0;
        public double current = 1.0;        // Amps
        public double L_design = 1E-6;              // design inductance H
        public double X_design = 1.0;               // design X
        public double diam = 100.0E-3;   // diameter   m
        public double[] arrLDmax = { 2.0, 5.0, 10.0 };
        int _LDidx;
        public int LDidx {
            get { return _LDidx; }
            set {
                _LDidx = clamp(value, arrLDmax.Length - 1);
                LD_max = arrLDmax[_LDidx];
            }
        }
        public double LD_max = 2.0;
        public double LDselected = 1.0;
        public double length = 50.0E-3;      // alternate way to specify length
        public double turns = 5.0;          // number of turns            
        public int resultSelect = 0;    // we do this just for parameter passing
        int _testCidx;
        public List<double> E12list = new List<double>();
        public double testC = 1E-12;
        public int testCidx {
            get { return _testCidx; }
            set {
                // Needs E12list filled first, which the constructor does; values are in pF, hence
                // the 1e-12 below.
                _testCidx = clamp(value, E12list.Count-1);
                testC = E12list[_testCidx] * 1e-12;
            }
        }
        int[] E12vals = {10,12,15,18,22,27,33,39,47,
                            56,68,82};
        double[] E12mult = {0.1, 1.0, 10.0, 100.0 };
        void makeE12list() {
            E12list.Clear(); 
            foreach(var d in E12mult) {
                foreach(var i in E12vals) {
                    // Rounding removes float noise such as 12*0.1; the list runs from 1.0 to 8200
                    // pF, plus 10000, giving 49 entries.
                    E12list.Add(Math.Round(i*d,1));
                }
            }
            E12list.Add(10000);
        }
        int clamp(int c, int max) {
            if (c < 0) c = 0;
            if (c > max) c = max;
            return c;
        }
        public CoilInput() {
            makeE12list();
            platingIdx = _platingIdx;
            coolantIdx = _coolantIdx;
            freq = _freq;
        }
    }

    public class CoilResult {   // record full set of outputs from input given
        public double calculatedDiam = 0;
        public double calculatedLength = 0;
        public double wireLength = 0;
        public double psi = 0;       // helix angle radians
        public double psiDeg = 0;    // alpha in degrees - (same value alpha is traditional symbol)
        public double pitch = 0;
        public double phi=0;
        public double LDratio = 0;
        public double eta = 0;
        public double Lcalculated = 0;
        public double X = 0;
        public double skinDepth = 0;
        public double Rac = 0;
        public double dissipation = 0;
        public double wireSurface = 0;
        public double Tsurface = 0;
        public double Q = 0;
        public double timer=0;
        public double testFres = 0; 
        public double selfres = 0;
        public double dInd_dLen = 0;
        public double dF_dLen = 0;
    };

    public class CoilMinDimensions { // minimum boundary for requesting answers
        public double diam_min = 0;
        public double length_min = 0;       //external length calculated from helix angle and diameter
        public double psi_closewound = 0;
        public double LD_min = 0;    // reference for what are sane input data
    };

    // ============= Class ===============================================================
    public class CoilCalcs {     // methods for handling properties of coil
        // ---------------------------------------------------------------
        public double InductanceCalc(double diam, double length, CoilInput input) {
            // -------------------------- parameters
            // diameter      meters - diameter of entire coil circle
            // length        meters - length from one side to other - that is, distance along axis
            // -------------------------- outputs
            // L             henrys - inductance of obtained answer

            double sg, Lk, Fs = 0, z, pitch, psi, L, H, tgh;

            double circ = Math.PI * diam;
            pitch = length / input.turns;
            psi = Math.Atan(pitch / circ);

            // A single turn is treated as a loop; the separation wire radius * e^-0.25 is the
            // geometric mean distance of a round wire. The result is in microhenrys like the other
            // terms.
            if (input.turns == 1.0) {
                L = mutualInductance(
                    diam / 2.0, diam / 2.0,
                    input.wireDiam / 2.0 * Math.Exp(-0.25))*1E+6;   // that is, convert H to microHenrys
            } else {
                sg = input.wireDiam / (Math.PI * diam);
                // tan(atan(u)) equals u, so tgh = sg/sqrt(1-sg^2)*pi*D, the pitch at which turns
                // touch; 1 mm wire on a 100 mm coil gives sg = 0.00318 and tgh of about 1.0 mm. sg
                // must stay below 1, otherwise tgh is not a finite number.
                tgh = Math.Tan(Math.Atan(sg / Math.Sqrt(1 - sg * sg))) * Math.PI * diam;

                if (pitch < tgh) {        // force coils to be close-wound -- otherwise we go asymtotic again!
                    pitch = tgh;
                    length = pitch * input.turns;
                }
                // try standard single wire layer formulation - 1999 Sengupta
                z = diam / length;      // z is untransformed length
                double H0 = Nagaoka(z);
                // Current-sheet inductance mu0*pi*N^2*D^2/(4*length) times the Nagaoka
                // coefficient, scaled to microhenrys.
                L = Const.mu0 / (4 * Math.PI) * Math.Pow(Math.PI * input.turns * diam, 2) * H0 / length * 1E+6;

                // 2. Second formula - Correction for the pitch gap 
                H = rosaKs(pitch / input.wireDiam);

                // 3. Third formula - Inductance of circular ring - wire large, actually have sheet, correction term
                Lk = rosaKm(input.turns);
                // mu0/2 = 2*pi*1E-7; this subtracts the Ks and Km corrections for round wire, and
                // Fs stays 0 for a single turn.
                Fs = -Const.TwoPi * 1E-7 * diam * input.turns * (H + Lk) * 1E+6;
            }

            // 3. Fourth formula - "internal inductance" neglected if frequency is zero
            var cs = input.turns * circ / Math.Cos(psi);  // conductor length calculation
            double Li;
            if (input.freq > 0) {
                // Skin depth in metres; annealed copper at 1 MHz gives about 66 micrometres.
                double s = Math.Sqrt(input.rho / (Math.PI * Const.mu0 * input.freq));      // skin depth
                Li = LiCorr(s / input.wireDiam) * 1E+6 * cs;
            } else {
                Li = 0;
            }
            // L, Fs and Li are all in microhenrys, hence the final 1e-6.
            return (L + Fs + Li) * 1e-6;     // back to H
        }
        // -------------------------------------------
        public CoilMinDimensions findCoilMinima(CoilInput input) {
            // -------- Reasonable min and max defined for coils to check -----------------
            CoilMinDimensions cmin = new CoilMinDimensions();
            double L1, L2, L3, diam_seek;       // inductance, and the diameter sought
            int count = 0;

            // The search brackets between 1.1 wire diameters and 1 m, with close-wound length at
            // each end.
            double Diam1 = 1.1 * input.wireDiam;  // close wound, so any bigger than this will have smaller L
            // for weird gauges versus diams, these relationships can go funny!
            double len = lengthCloseWound(Diam1, input.wireDiam, input.insulationThickness, input.turns);
            L1 = InductanceCalc(Diam1, len, input) - input.L_design;
            double Diam2 = 1.0;  // not too armed, but a good range
            len = lengthCloseWound(Diam2, input.wireDiam, input.insulationThickness, input.turns);
            L2 = InductanceCalc(Diam2, len, input) - input.L_design;
            do {  // find minimum of function, using signs as indicator
                // Secant step on inductance minus target: the next diameter is where the line
                // through the two bracket points crosses zero, i.e. where the close-wound coil
                // reaches L_design.
                diam_seek = Diam2 - L2 * (Diam2 - Diam1) / (L2 - L1);      // from Newton-Raphson
                if (Double.IsNaN(diam_seek)) break;

                len = lengthCloseWound(diam_seek, input.wireDiam, input.insulationThickness, input.turns);
                L3 = InductanceCalc(diam_seek, len, input) - input.L_design;
                if (Math.Abs(L3) < 1E-12) break;
                if (L1 * L2 > 0) {  // same sign - reassign top value
                    Diam2 = diam_seek;
                    L2 = L3;
                } else {
                    Diam1 = diam_seek;
                    L1 = L3;
                }
                count++;
            } while (count < Const.max_iterations);

            // A capped or NaN search returns LD_min = -1 with the other minima left at 0, so
            // callers must check LD_min before using them.
            if (count == Const.max_iterations || Double.IsNaN(diam_seek)) {
                cmin.LD_min = -1; 
                return cmin;
            }
            cmin.diam_min = diam_seek;     // set to bottom calculated point
            cmin.length_min = len; 
            cmin.LD_min = len / diam_seek;
            cmin.psi_closewound = Math.Atan(cmin.LD_min / (Math.PI * input.turns));

            return cmin;
        }
        // -------------------------- LD Ratio loop core calcs - do both q/Af and Ql from same situation
        public List<CoilResult> calcQvsLDList(CoilInput coilinput, CoilMinDimensions coilMinima, Flags flags) {

            double LDcurrent = coilMinima.LD_min;
            // The ratio range is split into num_calcs steps; float accumulation can leave one
            // point more or less.
            double LDstep = (coilinput.LD_max - coilMinima.LD_min) / Const.num_calcs;
            List<double> LDlist = new List<double>();
            while (LDcurrent <= coilinput.LD_max) {
                LDlist.Add(LDcurrent);
                LDcurrent += LDstep;
            }
            var concurrentResult = new ConcurrentBag<CoilResult>();
            Parallel.ForEach(LDlist, (LD, loopstate) => {

                // Every iteration shares the same CoilInput object and only reads it, so it must
                // not be changed while the loop runs.
                var input = coilinput;
                var calc = new CoilCalcs();
                var res = new CoilResult();
                double L1, L2, L3, diam;
                int count = 0;

                double diam1 = 1.01 * input.wireDiam;  // close wound, so any bigger than this will have smaller L
                double diam2 = 1;  // not too armed, but a good range
                double Lcalculated = 0;

                L1 = calc.InductanceCalc(diam1, diam1 * LD, input) - input.L_design;
                if (Double.IsNaN(L1)) return;

                L2 = calc.InductanceCalc(diam2, diam2 * LD, input) - input.L_design;
                do {  // find minimum of function, using signs as indicator
                    // Stop only keeps new iterations from starting; this iteration keeps looping
                    // until it converges, fails or hits max_iterations.
                    if (flags.cancelCalcs) loopstate.Stop();
                    // Same secant step as in findCoilMinima, but the length here is diam*LD, so
                    // every trial keeps the swept length-to-diameter ratio.
                    diam = diam2 - L2 * (diam2 - diam1) / (L2 - L1);      // from Newton-Raphson
                    if (Double.IsNaN(diam)) break;        // fail

                    Lcalculated = calc.InductanceCalc(diam, diam * LD, input);
                    L3 = Lcalculated - input.L_design;
                    if (Math.Abs(L3) < 1E-12) break;

                    if (L1 * L2 > 0) {  // same sign - reassign top value
                        diam2 = diam;
                        L2 = L3;
                    } else {
                        diam1 = diam;
                        L1 = L3;
                    }
                    count++;
                } while (count < Const.max_iterations);

                // Only converged points are added, so the result can hold fewer points than
                // LDlist, or none.
                if (!Double.IsNaN(diam) && count < Const.max_iterations) {  // if a valid diameter found
                    res.calculatedDiam = diam;
                    res.Lcalculated = Lcalculated;
                    res.LDratio = LD;
                    // The helix angle follows from the ratio alone: pitch/circumference =
                    // (LD*D/N)/(pi*D) = LD/(pi*N); LD=1, N=5 gives atan(0.0637), about 3.64
                    // degrees.
                    res.psi = Math.Atan(res.LDratio / (Math.PI * input.turns));
                    // total length should be wireLength*cos alpha
                    res.calculatedLength = res.calculatedDiam * res.LDratio;
                    res.wireLength = wireLength(res.calculatedDiam, res.psi, input.turns);
                    res.pitch = res.calculatedLength / input.turns;
                    res.psiDeg = res.psi * Const.RadToDeg;           // helix angle in degrees    
                    res.phi = calc.lookup_Phi(
                        len: res.LDratio*res.calculatedDiam, 
                        D: res.calculatedDiam, 
                        pitch: res.wireLength*Math.Sin(res.psi)/input.turns, 
                        dwire: input.wireDiam);
                    res.eta = input.wireDiam / res.pitch;
                    res.Rac = calc.ACresistance(coilinput, res.wireLength, res.phi, out res.skinDepth);
                    res.X = Const.TwoPi * input.freq * res.Lcalculated;
                    res.Q = res.X / res.Rac;
                    res.dissipation = input.current * input.current * res.Rac;
                    res.wireSurface = Math.PI * input.wireDiam * res.wireLength;
                    res.Tsurface = calc.CoilTemperature(input, res.dissipation, res.wireSurface);
                    res.selfres = calc.selfResonance(input,res);

                    // Inductance change for a 1 mm stretch with the same wire length, so the
                    // diameter shrinks; it must be set before findOffsetTestResonance, which reads
                    // it.
                    res.dInd_dLen = inductanceStretchedCoil(res.wireLength, res.calculatedLength + 0.001, input) - Lcalculated;
                    res.dF_dLen = findOffsetTestResonance(input, res);

                    concurrentResult.Add(res);
                }
            });
            // ConcurrentBag gives no order, so results are re-sorted by ratio before graphing.
            return concurrentResult.OrderBy(d => d.LDratio).ToList(); // sorting required for graph
        }
        // ---------------------- lookup tables for phi.scanned from graphs in topic
        public double lookup_Phi(double len, double D, double pitch, double dwire) {
            // With no length and no pitch there is no neighbouring-turn effect, so the factor is
            // 1.
            if (len == 0 && pitch == 0) return 1.0;
            double x = len / D;
            double y = pitch / dwire;
            // left hand column
            double[] x_arr = { 0.0, 0.2, 0.4, 0.6, 0.8, 1.0, 2.0, 4.0, 6.0, 8.0, 10.0, 1E31 };
            // The 1E31 sentinels make the interpolation weight vanish, so values beyond the last
            // finite entry settle on an edge entry of the table.
            double[] y_arr = { 1.0, 1.111, 1.25, 1.429, 1.667, 2.0, 2.5, 3.333, 5.0, 10.0, 1E31 };

            // row "a"
            double[,] brutedata = {
                { 5.31, 3.73, 2.74, 2.12, 1.74, 1.44, 1.20, 1.16, 1.07, 1.02, 1.00}, //   1.000
                { 5.45, 3.84, 2.83, 2.20, 1.77, 1.48, 1.29, 1.19, 1.08, 1.02, 1.00}, //   1.110
                { 5.65, 3.99, 2.97, 2.28, 1.83, 1.54, 1.33, 1.21, 1.08, 1.03, 1.00}, //   1.250
                { 5.80, 4.11, 3.10, 2.38, 1.89, 1.60, 1.38, 1.22, 1.10, 1.03, 1.00}, //   1.429
                { 5.80, 4.17, 3.20, 2.44, 1.92, 1.64, 1.42, 1.23, 1.10, 1.03, 1.00}, //   1.667
                { 5.55, 4.10, 3.17, 2.47, 1.94, 1.67, 1.45, 1.24, 1.10, 1.03, 1.00}, //   2.000
                { 4.10, 3.36, 2.74, 2.32, 1.98, 1.74, 1.50, 1.28, 1.13, 1.04, 1.00}, //   2.500
                { 3.54, 3.05, 2.60, 2.27, 2.01, 1.78, 1.54, 1.32, 1.15, 1.04, 1.00}, //   3.333
                { 3.31, 2.92, 2.60, 2.29, 2.03, 1.80, 1.56, 1.34, 1.16, 1.04, 1.00}, //   5.000
                { 3.20, 2.90, 2.62, 2.34, 2.08, 1.81, 1.57, 1.34, 1.165, 1.04, 1.00}, //   10.000
                { 3.23, 2.93, 2.65, 2.27, 2.10, 1.83, 1.58, 1.35, 1.17, 1.04, 1.00}, // 100
                { 3.41, 3.11, 2.815, 2.51, 2.22, 1.93, 1.65, 1.395, 1.19, 1.05, 1.00} // infinity
            };

            // do column first
            int idx_lo_x = 0, idx_hi_x = 0;
            for (int p = 0; p < x_arr.Length; p++) {
                if (x >= x_arr[p] && p < x_arr.Length - 1) {
                    continue;
                } else {
                    idx_hi_x = p;
                    if (p > 0) idx_lo_x = p - 1;
                    break;
                }
            }
            // row - find interpolated element, linear function
            int idx_lo_y = 0, idx_hi_y = 0;
            for (int p = 0; p < y_arr.Length; p++) {
                if (y >= y_arr[p] && p < y_arr.Length - 1) {
                    continue;
                } else {
                    idx_hi_y = p;
                    if (p > 0) idx_lo_y = p - 1;
                    break;
                }
            }
            double interpcol = (brutedata[idx_hi_x, idx_lo_y] - brutedata[idx_lo_x, idx_lo_y]) / (x_arr[idx_hi_x] - x_arr[idx_lo_x]) * (x - x_arr[idx_lo_x]) + brutedata[idx_lo_x, idx_lo_y];
            // do the rest
            double interprow = (((brutedata[idx_hi_x, idx_hi_y] - brutedata[idx_lo_x, idx_hi_y]) / (x_arr[idx_hi_x] - x_arr[idx_lo_x]) * (x - x_arr[idx_lo_x]) + brutedata[idx_lo_x, idx_hi_y]) - interpcol) / (y_arr[idx_hi_y] - y_arr[idx_lo_y]) * (y - y_arr[idx_lo_y]) + interpcol;

            // A y below 1 puts both y indices at 0, which gives 0/0 here; that case and any other
            // NaN fall back to phi = 1.
            if (Double.IsNaN(interprow)) interprow = 1.0;
            return interprow;
        }
        // ------------ AC resistance - from original paper
        public double ACresistance(CoilInput input, double wl, double phi, out double skindepth) {

            double wiresec = input.wireDiam * input.wireDiam;
            // At zero frequency the skin depth is infinite and z below becomes NaN, so Rac and Q
            // are NaN.
            skindepth = Math.Sqrt(input.rho / (Math.PI * input.mu * Const.mu0 * input.freq));
            // Equal to wl*rho/(pi*d^2/4), since wiresec is d squared rather than the area.
            double KR1 = 4.0 * wl * input.rho / (Math.PI * wiresec);     // D.C. resistance assuming tube

            // Ratio of the full wire cross-section to the skin-layer annulus; 1 mm wire with a 66
            // micrometre skin depth gives z of about 4.05.
            double z = wiresec / (4 * (input.wireDiam * skindepth - skindepth * skindepth));                 // z = D2/4(d·δ-δ2)
            // Equal to KR1*(1+(z-1)*(phi*(N-1)+1)/N); for one turn this is KR1*z, so phi only
            // weighs the turns that have neighbours.
            return KR1 * (1.0 + (z - 1) * phi * (input.turns - 1 + 1 / phi) / input.turns);
        }
        // -------------------------- Find the test frequency with a known capacitor & increment
        public double findTestResonance(CoilInput input, CoilResult res) {
            return 1 / (Const.TwoPi * Math.Sqrt(res.Lcalculated * input.testC));
        }
        // -------------------------- Find the test frequency with a known capacitor & increment
        public double findOffsetTestResonance(CoilInput input, CoilResult res) {
            double fT1 = 1 / (Const.TwoPi * Math.Sqrt((res.dInd_dLen + res.Lcalculated) * input.testC));
            // The sign follows dInd_dLen: a smaller inductance after stretching gives a positive
            // shift.
            return fT1 - findTestResonance(input, res);
        }

        // distributed capacity calculations
        public double selfResonance(CoilInput input, CoilResult res) {
            double ell = res.wireLength * (1 + 0.225 * (res.calculatedDiam / res.wireLength));
            double pitch = res.pitch;
            // The pitch is floored at the wire diameter so overlapping turns are not assumed.
            if (pitch < input.wireDiam) pitch = input.wireDiam;
            return 1E6 * Math.Pow(75 / ell, 0.8) / Math.Pow(res.calculatedDiam * res.calculatedDiam / (73 * pitch), 0.2);
        }
        // -------------------------- guess that T ratio is 4 for coils
        public double guessN(double L, double D, double Alfa) {
            // formula from graph, with curve fit
            double S, K, G;
            double Alfa2 = 1 / Alfa;

            S = Const.mu0 * D / (2 * L);
            K = Math.Log(1 + Math.PI * Alfa2 / 2);
            G = 1 / (2.3 + 3.427 * Alfa + 1.764 * Alfa * Alfa - (1 / (2*Math.Pow(0.847 + Alfa2, 1.5))));
            return Math.Sqrt(1 / (S * (K + G)));
        }
        // -------------------------- frequencies
        public double LtoX(double L, double f) {
            return Const.TwoPi * f * L;
        }
        public double XtoL(double X, double f) {
            return X / (Const.TwoPi * f);
        }
        // -------------------------- return temperature
        public double CoilTemperature(CoilInput input, double dissipation, double surface) {
            // Temperature rise P/(k*A): 0.1 W over 0.005 m^2 in still air (14.7) gives about 1.35
            // K; zero k or zero surface gives infinity.
            return input.Tamb + dissipation / (input.k * surface);
        }
        // -------------------- convenience to get close-wound length
        public double lengthCloseWound(double diam, double dwire, double insulationThickness, double N) {
            // Insulation counts on both sides of the wire; s at or above 1 makes the length not a
            // finite number.
            double s = (dwire + 2.0 * insulationThickness) / (Math.PI * diam);
            double length = Math.Tan(Math.Atan(s / Math.Sqrt(1 - s * s))) * Math.PI * diam;
            // One turn or fewer has no axial length.
            if (N <= 1) length = 0;
            return length * N;   // total length

        }
        //---------------------------- total wirelength from angle, diamater, turns
        public double wireLength(double diameter, double psi, double N) {
            return N * Math.PI * diameter / Math.Cos(psi);
        }
        // ---------------------------------------------
        double mutualInductance(double r1, double r2, double x) {     // doesn't account for magnetic media
            double dx2 = x * x;
            double g1 = Math.Sqrt((r1 + r2) * (r1 + r2) + dx2);
            double g2 = Math.Sqrt((r1 - r2) * (r1 - r2) + dx2);
            double G = (g1 - g2);
            double n = 1.0;
            var xx = G * G;
            double temp;
            do {
                temp = (g1 + g2) / 2.0;
                g2 = Math.Sqrt(g1 * g2);
                g1 = temp;
                temp = G;
                G = (g1 - g2);
                n *= 2.0;
                xx += n * G * G;
            }
            while (G < temp);

            return Const.mu0 * Math.PI / 8.0 * xx / g1;
        }
        // ---------------------  Coil inductance @formula by the Sengupta
        double Nagaoka(double x) {
            // A zero D/length ratio is an infinitely long coil, whose coefficient is 1.
            if (x == 0) return 1.0;
            double x2 = x * x;
            double x3 = x2 / (1 + x2);
            double a = 1.0;
            double b = 1.0;
            double c = Math.Sqrt(1 - x3);
            double h = 1 - x3 / 2.0;
            double t = 1.0;
            double old;
            do {
                old = a;
                a = (b - c) / 2.0;
                h = h - t * a * a;
                double d = (b + c) / 2.0;
                c = Math.Sqrt(b * c);
                t *= 2.0;
                x3 = x3 + t * a * a;
                b = d;
            } while (a < old);

            double y = Math.PI / (b + b);
            double H0 = y * x3 / 2.0;
            h *= y;
            double X = 4 * Math.Sqrt(1 + x2);
            return 1 / (3 * Math.PI) * (X / x2 * H0 + X * h - 4 * x);
        }
        // --------------------------- frequency correction
        double rosaKm(double n) {
            double rtn, n2 = n * n;
            double n3 = n2 * n;
            double n5 = n3 * n2;
            double n7 = n5 * n2;
            double n9 = n7 * n2;
            // Series in 1/n; n must be positive, and it is only reached when turns is not 1.
            rtn = Math.Log(Const.TwoPi) - 1.5 - Math.Log(n) / (6.0 * n) - 0.33084236 / n;
            rtn = rtn - 1.0 / (120.0 * n3) + 1.0 / (504 * n5) - 0.0011923 / (n7) + 0.0005068 / n9;
            return rtn;
        }
        double rosaKs(double x) {
            // A close-wound coil (x = 1) gives 1.25 - ln 2, about 0.557.
            return 1.25 - Math.Log(2 * x);
        }
        double LiCorr(double s) {       // Formula (78) by the paper.
            var dS = 1 / (5.104 * s);
            double dNane = 0.0239 / Math.Pow(1.0 + 1.67 * Math.Pow(Math.Pow(dS, 0.036) - Math.Pow(dS, -0.72), 2), 4);
            return (Const.mu0 / Const.TwoPi * s * Math.Pow(1.0 - Math.Exp(-Math.Pow(0.25 / s, 3.8)), 0.2631578947368421) * (1 - dNane) - 0.05E-6);
        }
        // ------------------ stretched form to get dL/dlen
        public double inductanceStretchedCoil(double wirelen, double length, CoilInput input) {
            // The unrolled helix gives wirelen^2 = (pi*N*D)^2 + length^2; a length at or beyond
            // the wire length makes the diameter NaN.
            double diameter = Math.Sqrt(wirelen * wirelen - length * length) / (input.turns * Math.PI);
            return InductanceCalc(diameter, length, input);
        }
    } // end of class
}   // end of namespace coil calcs
