/*
 * Builds one coil specification the way the designer's window does, asks CoilCalcs for the
 * smallest close-wound coil that reaches the design inductance, then sweeps L/D upward from that
 * minimum and prints about eight sampled rows plus the highest-Q row. findCoilMinima must run
 * first because its result seeds calcQvsLDList. An LD_min of -1 ends the run before the sweep.
 */
namespace OptiCoil.Example {
    using System;
    using System.Linq;

    class Program {
        static void Main() {
            // filled as the designer's window does
            var input = new CoilInput();
            input.platingIdx = 0;       // Cu, annealed
            input.insulationIdx = 1;
            input.coolantIdx = 0;       // Air, still
            input.LDidx = 1;            // L/D up to 5
            input.testCidx = 24;        // 100 pF
            input.freq = 3.5e6;
            input.turns = 12;
            input.wireDiam = 1.5e-3;
            input.L_design = 4e-6;
            input.current = 3;

            var calc = new CoilCalcs();
            var minima = calc.findCoilMinima(input);
            // -1 is the failure marker, and the sweep has no valid starting diameter without a
            // minimum, so the program stops here.
            if (minima.LD_min == -1) {
                Console.WriteLine("No close-wound coil reaches L_design.");
                return;
            }
            // Sizes come back in metres and are scaled by 1e3 to millimetres.
            Console.WriteLine("Smallest close-wound coil: D = {0:F1} mm, length = {1:F1} mm",
                minima.diam_min * 1e3, minima.length_min * 1e3);

            var rows = calc.calcQvsLDList(input, minima, new Flags());
            Console.WriteLine("  L/D   D mm  len mm      Q  Rac mOhm  T C  SRF MHz  dF/dLen kHz");
            // The step rows.Count/8 prints roughly eight rows, for example 420 rows give a step of
            // 52 and indices 0 to 416. Math.Max keeps the step at 1 when there are fewer than
            // eight rows, where the division would give 0 and never advance.
            for (int i = 0; i < rows.Count; i += Math.Max(1, rows.Count / 8))
                print(rows[i]);
            Console.WriteLine("Highest Q:");
            // The highest-Q row is searched over every row, not only the printed ones.
            print(rows.OrderByDescending(r => r.Q).First());
        }

        static void print(CoilResult r) {
            // The columns follow the header: ohms become milliohms, and hertz become MHz and kHz.
            Console.WriteLine("{0,5:F2} {1,6:F1} {2,7:F1} {3,6:F0} {4,9:F1} {5,4:F0} {6,8:F1} {7,12:F1}",
                r.LDratio, r.calculatedDiam * 1e3, r.calculatedLength * 1e3, r.Q, r.Rac * 1e3,
                r.Tsurface, r.selfres / 1e6, r.dF_dLen / 1e3);
        }
    }
}
